using System;
using System.Linq;
using System.Threading.Tasks;
using LorsaRa.Common;
using LorsaRa.Common.Events;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.ServerTools;

namespace AlvoNor.Core.WPF
{
    /// <summary>
    /// The user who signed in.
    /// </summary>
    public class UserLoginResult
    {
        public UserLoginResult(string userName, string email)
        {
            UserName = userName;
            Email = email;
        }

        public string UserName { get; }
        public string Email { get; }
    }

    /// <summary>
    /// A dialog that asks the role server about the user it names
    /// (<see cref="LorsaRa.Common.ServerTools.Helper.CheckUserRole"/>): only a Valid answer accepts
    /// the user and closes it; otherwise it shows why.
    /// </summary>
    public abstract class UserRequestViewModel : WindowViewModelBase<object>
    {
        private readonly string _commandName;
        private readonly string _commandText;
        private string _userName;
        private string _error;

        protected UserRequestViewModel(string commandName, string commandText)
        {
            _commandName = commandName;
            _commandText = commandText;
            WindowTitle = ApplicationInfo.Instance?.Name;
        }

        public string UserName
        {
            get => _userName;
            set => SetValue(nameof(UserName), _userName != value, value, ref _userName, true);
        }

        /// <summary>Why the last attempt failed; null when none did.</summary>
        public string Error
        {
            get => _error;
            set => SetValue(nameof(Error), _error != value, value, ref _error, true);
        }

        protected override void InitCommands()
        {
            Commands.Add(OnSend, () => !string.IsNullOrWhiteSpace(UserName), _commandName, _commandText);
            Commands.Add(() => NavigateBack(false), null, "Cancel", "Cancel");
        }

        /// <summary>Called when the server accepted the user, before the dialog closes.</summary>
        protected virtual void OnAccepted()
        {
        }

        private async Task OnSend()
        {
            Error = await CheckRole(UserName);
            if (Error == null)
            {
                OnAccepted();
                NavigateBack(true);
            }
        }

        /// <summary>
        /// Asks the role server whether <paramref name="userName"/> holds the program's role; null
        /// when it does, else the reason.
        /// </summary>
        private static async Task<string> CheckRole(string userName)
        {
            var deployment = DeploymentManager.Instance;
            var request = new UserRoleData(userName, new[] { "VentiCAD" }, new[] { deployment?.SerialId },
                deployment?.ApplicationName ?? ApplicationInfo.Instance?.Name, CultureSelector.Instance.Culture.TwoLetterISOLanguageName);
            var results = await LorsaRa.Common.ServerTools.Helper.CheckUserRole(request, deployment?.Proxy);
            if (results == null || results.Length == 0)
            {
                return "The role server gave no answer.";
            }
            return results.Any(r => r.Result == RoleVerificationResult.Valid) ? null : results[0].Result.ToString();
        }
    }

    /// <summary>
    /// The login dialog; it offers the registration and password reset dialogs when asked to.
    /// </summary>
    public class UserLoginViewModel : UserRequestViewModel
    {
        private string _email;

        /// <param name="canRegister">Whether the dialog offers the registration and password reset dialogs.</param>
        public UserLoginViewModel(bool canRegister) : base("Login", "Login")
        {
            CanRegister = canRegister;
        }

        /// <summary>
        /// Raised when the server accepted the user.
        /// </summary>
        public event EventHandler<ValueEventArgs<UserLoginResult>> UserLoginProccessed;

        public bool CanRegister { get; }

        public string Email
        {
            get => _email;
            set => SetValue(nameof(Email), _email != value, value, ref _email, true);
        }

        protected override void InitCommands()
        {
            base.InitCommands();
            Commands.Add(() => NavigationService.Current.NavigateTo(new UserRegistrationViewModel(), true), () => CanRegister, "Register", "Register");
            Commands.Add(() => NavigationService.Current.NavigateTo(new UserPasswordResetViewModel { UserName = UserName }, true), () => CanRegister, "ResetPassword", "Reset password");
        }

        protected override void OnAccepted()
        {
            UserLoginProccessed?.Invoke(this, new ValueEventArgs<UserLoginResult>(new UserLoginResult(UserName, Email)));
        }
    }

    /// <summary>
    /// The registration dialog: the role server is asked for the new user.
    /// </summary>
    public class UserRegistrationViewModel : UserRequestViewModel
    {
        public UserRegistrationViewModel() : base("Register", "Register")
        {
        }
    }

    /// <summary>
    /// The password reset dialog: the role server is asked for the user.
    /// </summary>
    public class UserPasswordResetViewModel : UserRequestViewModel
    {
        public UserPasswordResetViewModel() : base("Reset", "Reset password")
        {
        }
    }
}

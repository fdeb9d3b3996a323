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
    /// The login dialog. The user name is checked by the role server
    /// (<see cref="LorsaRa.Common.ServerTools.Helper.CheckUserRole"/>); only a Valid answer signs in.
    /// </summary>
    public class UserLoginViewModel : WindowViewModelBase<object>
    {
        private string _userName;
        private string _email;
        private string _error;

        /// <param name="canRegister">Whether the dialog offers the registration and password reset dialogs.</param>
        public UserLoginViewModel(bool canRegister)
        {
            CanRegister = canRegister;
            WindowTitle = ApplicationInfo.Instance?.Name;
        }

        /// <summary>
        /// Raised when the server accepted the user.
        /// </summary>
        public event EventHandler<ValueEventArgs<UserLoginResult>> UserLoginProccessed;

        public bool CanRegister { get; }

        public string UserName
        {
            get => _userName;
            set => SetValue(nameof(UserName), _userName != value, value, ref _userName, true);
        }

        public string Email
        {
            get => _email;
            set => SetValue(nameof(Email), _email != value, value, ref _email, true);
        }

        /// <summary>Why the last attempt failed; null when none did.</summary>
        public string Error
        {
            get => _error;
            set => SetValue(nameof(Error), _error != value, value, ref _error, true);
        }

        protected override void InitCommands()
        {
            Commands.Add(OnLogin, () => !string.IsNullOrWhiteSpace(UserName), "Login", "Login");
            Commands.Add(() => NavigateBack(false), null, "Cancel", "Cancel");
            Commands.Add(() => NavigationService.Current.NavigateTo(new UserRegistrationViewModel(), true), () => CanRegister, "Register", "Register");
            Commands.Add(() => NavigationService.Current.NavigateTo(new UserPasswordResetViewModel { UserName = UserName }, true), () => CanRegister, "ResetPassword", "Reset password");
        }

        private async Task OnLogin()
        {
            Error = await CheckRole(UserName);
            if (Error == null)
            {
                UserLoginProccessed?.Invoke(this, new ValueEventArgs<UserLoginResult>(new UserLoginResult(UserName, Email ?? UserName)));
                NavigateBack(true);
            }
        }

        /// <summary>
        /// Asks the role server whether <paramref name="userName"/> holds the program's role; null
        /// when it does, else the reason.
        /// </summary>
        internal static async Task<string> CheckRole(string userName)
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
    /// The registration dialog: the role server is asked for the new user.
    /// </summary>
    public class UserRegistrationViewModel : WindowViewModelBase<object>
    {
        private string _userName;
        private string _error;

        public string UserName
        {
            get => _userName;
            set => SetValue(nameof(UserName), _userName != value, value, ref _userName, true);
        }

        public string Error
        {
            get => _error;
            set => SetValue(nameof(Error), _error != value, value, ref _error, true);
        }

        protected override void InitCommands()
        {
            Commands.Add(OnRegister, () => !string.IsNullOrWhiteSpace(UserName), "Register", "Register");
            Commands.Add(() => NavigateBack(false), null, "Cancel", "Cancel");
        }

        private async Task OnRegister()
        {
            Error = await UserLoginViewModel.CheckRole(UserName);
            if (Error == null)
            {
                NavigateBack(true);
            }
        }
    }

    /// <summary>
    /// The password reset dialog: the role server is asked for the user.
    /// </summary>
    public class UserPasswordResetViewModel : WindowViewModelBase<object>
    {
        private string _userName;
        private string _error;

        public string UserName
        {
            get => _userName;
            set => SetValue(nameof(UserName), _userName != value, value, ref _userName, true);
        }

        public string Error
        {
            get => _error;
            set => SetValue(nameof(Error), _error != value, value, ref _error, true);
        }

        protected override void InitCommands()
        {
            Commands.Add(OnReset, () => !string.IsNullOrWhiteSpace(UserName), "Reset", "Reset password");
            Commands.Add(() => NavigateBack(false), null, "Cancel", "Cancel");
        }

        private async Task OnReset()
        {
            Error = await UserLoginViewModel.CheckRole(UserName);
            if (Error == null)
            {
                NavigateBack(true);
            }
        }
    }
}

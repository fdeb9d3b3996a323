using AlvoNor.Core.WPF;

namespace AlvoNor.Core.WPF.Tests
{
    /// <summary>
    /// What an accepted login hands on as the user's sender address (the role server stand-in
    /// accepts no one, so the accepted step is run directly).
    /// </summary>
    public class LoginSenderTests
    {
        private class AcceptedLogin : UserLoginViewModel
        {
            public AcceptedLogin() : base(true)
            {
            }

            public void Accept() => OnAccepted();
        }

        [Fact]
        public void Login_WithoutAnEmail_GivesNoSender()
        {
            var login = new AcceptedLogin { UserName = "user" };
            UserLoginResult result = null;
            login.UserLoginProccessed += (s, e) => result = e.Value;

            login.Accept();

            Assert.Equal("user", result.UserName);
            Assert.Null(result.Email);
        }
    }
}

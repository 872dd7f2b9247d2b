/*
 * Holds login form state: credentials, caps-lock and failure flags that grow the window, and
 * password reveal options, plus a call that checks the credentials through the shared REST client
 * instance.
 */
using System.Net;
using BradeLia.Fab.Authentication;
using BradeLia.ViewModels;

namespace HangerWorksPro.ViewModels
{
    public class HangerWorksLoginDataModel : IViewModel
    {
        private const double _baseHeight = 160;

        public string Password { get; set; }
        public string UserName { get; set; }

        public bool CapsLockOn
        {
            get => Get<bool>();
            set => SetNotify(value, nameof(WindowHeight), nameof(CapsLockOn));
        }
        public bool LoginFailed
        {
            get => Get<bool>();
            set => SetNotify(value, nameof(WindowHeight), nameof(LoginFailed));
        }

        public bool IsExistingPassword
        {
            // Defaults to true, so EnablePasswordPeek starts false until the password is marked as
            // not existing.
            get => Get(defaultValue: true);
            set => SetNotify(value, nameof(EnablePasswordPeek), nameof(IsExistingPassword));
        }

        public bool EnablePasswordPeek => !IsExistingPassword;

        public bool ShowPassword
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public double WindowHeight
        {
            get
            {
                // Starts at 160 and adds 15 for each warning shown; with caps lock on and a failed
                // login the height is 190.
                var windowHeight = _baseHeight;
                if (CapsLockOn)
                {
                    windowHeight += 15;
                }

                if (LoginFailed)
                {
                    windowHeight += 15;
                }

                return windowHeight;
            }
            set { }
        }

        public bool IsAuthenticated { get; private set; }
        public bool Authenticate()
        {
            // Only an HTTP 200 response counts as success; a null response or any other status
            // gives false.
            return BradeLiaFabRestClient.Instance.Authenticate(UserName, Password.ToString(), null)?.StatusCode == HttpStatusCode.OK;
        }
    }
}

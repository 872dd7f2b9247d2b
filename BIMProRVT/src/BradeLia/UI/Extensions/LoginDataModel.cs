using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using BradeLia.Fab.Authentication;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Utilities;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using RestSharp;

namespace BradeLia.UI.Extensions
{

    public class LoginDataModel : ILoginDataModel
    {
        private SettingsXML<LoginHistory> _xmlLoginHistory;
        public override ObservableCollection<string> LoginHistory { get; }

        public LoginDataModel()
        {
            _xmlLoginHistory = new SettingsXML<LoginHistory>(BradeLiaFabRestClient.Instance.TokenFile.DirectoryName);

            // subscribe to XML to save history whenever something changes
            LoginHistory = new ViewModelCollection<string>(_xmlLoginHistory.XMLSettings.History);
            LoginHistory.CollectionChanged += LoginHistory_CollectionChanged;

            UserName = LoginHistory.FirstOrDefault();
            CustomApiUrl = _xmlLoginHistory.XMLSettings.CustomApiUrl;
            //Restrict to RunningInDebug so we don't show the checkbox when not needed
            if (RunningInDebug) { UseCustomApiUrl = _xmlLoginHistory.XMLSettings.UseCustomApiUrl; }
            // An empty stored last URL selects the client's default URL whatever UseCustomApiUrl
            // is. Otherwise CustomApiUrl is used when UseCustomApiUrl is true, and the stored last
            // URL when it is false.
            SelectedOverride = string.IsNullOrWhiteSpace(_xmlLoginHistory.XMLSettings.LastedUsedApiUrl) ? BradeLiaFabRestClient.Instance.DefaultApiUrl.ToString() : UseCustomApiUrl ? CustomApiUrl : _xmlLoginHistory.XMLSettings.LastedUsedApiUrl;
        }

        private void LoginHistory_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The handler ignores what changed and rewrites the whole settings object, copying the
            // current URL choices first so they are saved with the history.
            _xmlLoginHistory.XMLSettings.UseCustomApiUrl = UseCustomApiUrl;
            _xmlLoginHistory.XMLSettings.CustomApiUrl = CustomApiUrl;
            _xmlLoginHistory.XMLSettings.LastedUsedApiUrl = SelectedOverride;
            _xmlLoginHistory.SerializeToXML();
        }

        public override IRestResponse Authenticate()
        {
            // GetCallingAssembly gives the assembly of the code that called Authenticate: at 8.1
            // it signs out first, at 7.9 it does not.
            if (new BRADELIA_Version(Assembly.GetCallingAssembly().GetName().Version).IsNewerThanOrEqualTo(new BRADELIA_Version(8, 0, 0, 0)))
            {
                DeAuthenticate();
            }
            var response = BradeLiaFabRestClient.Instance.Authenticate(UserName, Password, UrlOverride);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                saveAuthenticatedUserName();
            }
            return response;
        }

        public override void DeAuthenticate() => BradeLiaFabRestClient.Instance.DeAuthenticate();
        
        private void saveAuthenticatedUserName()
        {
            if (LoginHistory == null)
                return;

            // A new name is inserted at index 0; an existing one goes to Move with index 0, so the
            // most recent login comes first.
            if (!LoginHistory.Contains(UserName))
            {
                LoginHistory.Insert(0,UserName);
                _xmlLoginHistory.SerializeToXML();
                return;
            }
            LoginHistory.Move(UserName, 0);
        }

    }
}

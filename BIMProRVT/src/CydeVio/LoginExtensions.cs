/*
 * Toggles the user's sign-in state from a LoginDataModel. When the shared REST client is not
 * authenticated, it opens the login dialog modally. Otherwise it re-authenticates from the stored
 * token file with the model's URL override, then opens a modal log-out confirmation.
 */
using BradeLia.Fab.Authentication;
using BradeLia.UI.Extensions;

namespace CydeVio
{
    internal static class LoginExtensions
    {
        public static void RunLogin(this LoginDataModel loginDataModel)
        {
            if (BradeLiaFabRestClient.Instance.IsAuthenticated == false)
            {
                var runLoginDlg = new PriraFen.Login.RunLoginDlg(loginDataModel);
                runLoginDlg.ShowDialog();
            }
            else
            {
                BradeLiaFabRestClient.Instance.AuthenticateByTokenFile(loginDataModel.UrlOverride);
                var runLogOutConfirm = new PriraFen.Login.RunLogOutConfirm(loginDataModel);
                runLogOutConfirm.ShowDialog();
            }
        }
    }
}

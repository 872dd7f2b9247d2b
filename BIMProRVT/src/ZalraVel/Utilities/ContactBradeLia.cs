/*
 * Opens the default mail client on a support message whose subject carries the application version
 * from the login data. Just before that, it copies the encrypted log file to the clipboard so the
 * user can paste it as an attachment. All of this runs in the constructor.
 */
using System.Diagnostics;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;

namespace ZalraVel.Utilities
{
    internal class ContactBradeLia
    {
        internal ContactBradeLia()
        {
            var body =
                "Press Ctrl + v to paste your BIMPro log file as an attachment.";
            var loginData = LoginData.Instance(LoginApplication.Revit);
            // If the login data is null, the version is null and the subject ends after "Version
            // ".
            var version = loginData?.ApplicationVersion;
            var subject = $"BIMPro Support" + $" - Version {version}";
            LogExtensions.CopyEncryptedFileToClipboard(Log.Instance);
            Process.Start(new ProcessStartInfo($"mailto:support@helpdesk.example?subject={subject}&body={body}")
            {
                UseShellExecute = true
            });
        }
    }
}

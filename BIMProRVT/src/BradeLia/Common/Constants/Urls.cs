/*
 * Gathers the support contact string and the web links as internal static values. Every Uri is
 * built when the class is first used, so a malformed string here would make type initialization
 * fail.
 */
using System;

namespace BradeLia.Common.Constants
{
    internal static class Urls
    {
        internal const string ContactSupport = "support@vendor.example";
        internal static readonly Uri ForgotPassword = new Uri("https://fab.vendor.example/forgotpassword.php"),
                                     KnowledgeBase = new Uri("https://support.vendor.example/portal/en/kb/vendor/vendorbim"),
                                     BRADELIA = new Uri("https://vendor.example"),
                                     ReleaseNotes = new Uri("https://support.vendor.example/portal/en/community/vendor/bimpro-releases"),
                                     Support = new Uri("https://support.vendor.example"),
                                     Chat = new Uri("https://support.vendor.example");

    }
}

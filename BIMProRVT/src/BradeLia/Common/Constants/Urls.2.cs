/*
 * Support contact details: an email string constant plus Uri objects built once at class
 * initialization, so a malformed literal would throw on first use of the class.
 */
using System;

namespace BradeLia.Common.Constants
{
  internal static class Urls
  {
    internal const string ContactSupport = "support@vendor.example";

    internal static readonly Uri ForgotPassword = new Uri("https://fab.vendor.example/forgotpassword.php");

    internal static readonly Uri KnowledgeBase = new Uri("https://support.vendor.example/portal/en/kb/product/productbim");

    internal static readonly Uri BRADELIA = new Uri("https://vendor.example");

    internal static readonly Uri ReleaseNotes = new Uri("https://support.vendor.example/portal/en/community/product/bimpro-releases");

    internal static readonly Uri Support = new Uri("https://support.vendor.example");

    /// <summary>
    /// Built from the same address as Support.
    /// </summary>
    internal static readonly Uri Chat = new Uri("https://support.vendor.example");
  }
}

/*
 * Fixed user-facing strings, grouped by feature in nested static classes. They cover placeholder
 * list entries such as "<Create new>", log result words, prompts for the slope-matching and
 * connection-repair commands, login failure messages and transaction names. Every member is a
 * compile-time constant except the three slope-matching prompts, which are mutable static fields
 * read at run time. Const values are copied into each assembly that uses them when that assembly
 * is compiled, so a caller in another assembly keeps the old text until it is rebuilt.
 */
namespace BradeLia.Common.Constants
{
    public static class Constants
    {
        public const string CreateNew = "<Create new>";
        public const string UnAssignedPackage = "<No Package Assigned>";
        public const string DefaultPrintSetting = "<Default>";
        public const string SuccessLogMsg = "Success";
        public const string ErrorLogMsg = "Error";

        public static class MatchSlopeToStructureNames
        {
            public static string SelectReferenceElementMsg = "Select the reference element to which the target element will be aligned";
            public static string SelectTargetElementMsg = "Select the target element for matching";
            public static string PreviewDlgMsg = "Apply or cancel changes";
        }

        /// <summary>
        /// Each message covers one login failure case: bad credentials and missing permissions,
        /// lost connectivity and unsupported TLS, and server outcomes such as rate limiting,
        /// conflict, bad gateway and busy.
        /// </summary>
        public static class AuthMessages
        {
            public const string InvalidCredentials = "Invalid username or password. Please try again.";

            public const string UserDoesNotExist = "The specified user account does not exist.";

            public const string UserDoesNotHavePermissions = "You do not have permission to access this application.";

            public const string LoginFailed = "Login failed. Please check your username and password.";

            public const string NoInternetConnection = "Unable to connect. Please check your internet.";

            public const string TLSProtocolNotSupported = "Secure connection failed. Please update your application or contact support.";

            public const string RateLimited = "Too many login attempts. Please wait a few minutes and try again.";

            public const string ServerError = "A server error occurred. Please try again later.";

            public const string BadGateway = "Server communication error. Please try again later.";

            public const string Conflict = "A conflict occurred. Please check your credentials and try again.";

            public const string BadRequest = "Invalid request. Please check your input and try again.";

            public const string NotAcceptable = "Login could not be completed due to unacceptable parameters or content.";

            public const string UnprocessableEntity = "Login request could not be processed. Please try again or contact support.";

            public const string ResourceBusy = "System is busy. Please try again in a moment.";
        }

        public static class FixConnetionNames
        {
            public const string TaskDialogAppliedMsg = "Fix Connections Applied";
            /// <summary>
            /// The trailing newline separates this heading from any text placed after it in the
            /// same string.
            /// </summary>
            public const string TaskDialogErrorMsg = "Error Occurred in Fix Connections\n";
            public const string ProgressFormTitle = "Fixing Connections";
            public const string ProgressFormFindingStep = "Finding Connectable Connectors";
            public const string ProgressFormConnectionStep = "Connecting Disconnected Connectors";
            public const string SelectionModeMsg = "Select two or more elements to connect. Click finish to complete or Cancel to exit.";
            /// <summary>
            /// The embedded newline and leading space split this into a heading line and an
            /// indented instruction line.
            /// </summary>
            public const string PrimaryMessage = "No Elements Selected\n Plese select one or more elements to reconnect";
            public const string SecondaryMessage = "Click OK to continue working with Fix Connections, or Cancel to exit the command.";
        }

        /// <summary>
        /// These values repeat the feature titles used in the classes above, so renaming a feature
        /// means updating both places.
        /// </summary>
        public static class TransactionNames
        {
            public const string FixConnections = "Fix Connections"; 
            public const string MatchSlopeToStructure = "Match Slope To Structure"; 
        }
    }
}

/*
 * Holds the application's fixed user-facing text as string fields, grouped in nested static
 * classes by feature: generic list and log labels, prompts for the slope-matching selection, login
 * failure messages, fix-connections progress and dialog text, and transaction names. It also
 * declares a SelectionScope enum in the global namespace, whose Description attributes carry
 * display names. No state is kept beyond the strings, which callers read directly.
 */
using BradeLia.Common.Constants;
using System.ComponentModel;

namespace BradeLia.Common.Constants
{
    /// <summary>
    /// Common constants used across the application, including common messages.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// As with every const here, the value is copied into calling code when that code is
        /// compiled, so a change only takes effect in assemblies rebuilt against it.
        /// </summary>
        public const string CreateNew = "<Create new>";
        public const string UnAssignedPackage = "<No Package Assigned>";
        public const string DefaultPrintSetting = "<Default>";
        public const string SuccessLogMsg = "Success";
        public const string ErrorLogMsg = "Error";

        /// <summary>
        /// Unlike the other groups, these are static string fields rather than const, so they are
        /// read at run time and can be reassigned while the application runs, with later readers
        /// seeing the new value.
        /// </summary>
        public static class MatchSlopeToStructureNames
        {
            public static string SelectReferenceElementMsg = "Select the reference element to which the target element will be aligned";
            public static string SelectTargetElementMsg = "Select the target element for matching";
            public static string PreviewDlgMsg = "Apply or cancel changes";
        }

        /// <summary>
        /// Centralized authentication messages for consistent user experience
        /// </summary>
        public static class AuthMessages
        {
            // Login errors
            public const string InvalidCredentials = "Invalid username or password. Please try again.";
            /// <summary>
            /// Each login failure cause has its own text, so a caller can show the message that
            /// matches the failure it detected.
            /// </summary>
            public const string UserDoesNotExist = "The specified user account does not exist.";
            public const string UserDoesNotHavePermissions = "You do not have permission to access this application.";
            public const string LoginFailed = "Login failed. Please check your username and password.";
            
            // Server errors
            public const string NoInternetConnection = "Unable to connect. Please check your internet.";
            public const string TLSProtocolNotSupported = "Secure connection failed. Please update your application or contact support.";
            public const string RateLimited = "Too many login attempts. Please wait a few minutes and try again.";
            public const string ServerError = "A server error occurred. Please try again later.";
            
            // Extended error messages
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
            /// Ends with a newline, so any text appended after it starts on its own line.
            /// </summary>
            public const string TaskDialogErrorMsg = "Error Occurred in Fix Connections\n";
            public const string ProgressFormTitle = "Fixing Connections";
            /// <summary>
            /// The two step texts follow the order of the work: connectable connectors are found
            /// first, then the disconnected ones are connected.
            /// </summary>
            public const string ProgressFormFindingStep = "Finding Connectable Connectors";
            public const string ProgressFormConnectionStep = "Connecting Disconnected Connectors";
            
            // Selection messages
            public const string SelectionModeMsg = "Select two or more elements to connect. Click finish to complete or Cancel to exit.";
            /// <summary>
            /// The embedded newline splits the dialog text into a heading line and an instruction
            /// line.
            /// </summary>
            public const string PrimaryMessage = "No Elements Selected\n Plese select one or more elements to reconnect";
            public const string SecondaryMessage = "Click OK to continue working with Fix Connections, or Cancel to exit the command.";
        }

        /// <summary>
        /// Common transaction names used throughout the application.
        /// </summary>
        public static class TransactionNames
        {
            /// <summary>
            /// Taking transaction names from here gives every place that opens a transaction for
            /// the same feature identical text.
            /// </summary>
            public const string FixConnections = "Fix Connections";
            public const string MatchSlopeToStructure = "Match Slope To Structure";
        }
    }
}

/// <summary>
/// Specifies the scope for elements selections in the application.
/// </summary>
public enum SelectionScope
{
    /// <summary>
    /// None is 0 and has no Description, so it is the default of an unset SelectionScope and has no
    /// display text; Selection, View and Project take 1, 2 and 3.
    /// </summary>
    None = 0,
    [Description("Selection")]
    Selection,
    [Description("View")]
    View,
    [Description("Project")]
    Project
}

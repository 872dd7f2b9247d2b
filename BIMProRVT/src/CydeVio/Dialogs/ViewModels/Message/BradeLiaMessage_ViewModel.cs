/*
 * Holds the header, messages, button captions and an optional extra action for a message dialog.
 * The parameterless constructor builds a default confirmation prompt under a header made from the
 * application product name. The other constructor takes every text from the caller, and any
 * caption passed as null keeps its default.
 */
using BradeLia.Common.Products;
using BradeLia.ViewModels;

namespace CydeVio.Dialogs.ViewModels.Message
{
    public class BradeLiaMessage_ViewModel : IViewModel
    {
		#region CONSTS

		private const string DefaultOKBtnText	 = "OK";
		private const string DefaultCancelBtnText = "Cancel";
		private const string DefaultActionBtnText = "";

		#endregion

		#region PROPERTIES

		/// <summary>
		/// Computed from Action on each read, so it follows later changes to Action.
		/// </summary>
		public bool ActionExists { get { return Action != null; } }
        public System.Action Action { get; set; }
        public string DialogHeader { get; set; }
        public string Header { get; set; }
        public string ActionButtonText { get; set; } = DefaultActionBtnText;
        public string CancelButtonText { get; set; } = DefaultCancelBtnText;
        public string OKButtonText { get; set; } = DefaultOKBtnText;
        public string PrimaryMessage { get; set; }
        public string SecondaryMessage { get; set; }

		#endregion

		#region CONSTRUCTOR

		public BradeLiaMessage_ViewModel()
		{
			// A product name containing "Legacy" gives "HangerWorks Pro Message"; any other name N
			// gives "N Message".
			DialogHeader = (BradeLiaProducts.ApplicationProduct.Name.Contains("Legacy") ? "HangerWorks Pro" : BradeLiaProducts.ApplicationProduct.Name) + " Message";
			setMessgeText();
		}

		public BradeLiaMessage_ViewModel(string dialogHeader, string primaryMessage, string header, string secondaryMessage, string okBtntext = null, string cancelBtnText = null, string actionButtonText = null, System.Action action = null)
        {
            DialogHeader = dialogHeader;
            PrimaryMessage = primaryMessage;
            Header = header;
            SecondaryMessage = secondaryMessage;
            // Null keeps the initializer default, for example "OK"; an empty string is kept as
            // given.
            OKButtonText = okBtntext ?? OKButtonText;
            CancelButtonText = cancelBtnText ?? CancelButtonText;
            ActionButtonText = actionButtonText ?? ActionButtonText;
            Action = action;
        }

		#endregion

		#region METHODS

		private void setMessgeText()
		{
			Header = "Attention";
			PrimaryMessage = "Please double-check that you have selected the desired elements before proceeding with this command. \nOtherwise, it will apply to everything in the view.";
			SecondaryMessage = "Click OK if you would like to proceed.";
		}

		#endregion
	}
}

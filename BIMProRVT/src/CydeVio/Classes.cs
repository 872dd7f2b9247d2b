/*
 * Supplies theme colour strings and a feedback dialog. Theme exposes fixed hex colours, plus
 * primary shades and background/foreground values that switch on the static DarkMode flag.
 * FeedBackDlg collects free text and re-checks its length on each edit and on each CharacterLimit
 * change, enabling Submit only for non-empty text within the limit. Submit builds an analytics
 * event from the current command stack, posts it, swallows any failure and closes the dialog.
 */
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Logging.Commands;
using BradeLia.Net.Utilities;
using BradeLia.UI.Extensions;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CydeVio
{
	/// <summary>
	/// This class allows the programmer to retrieve the property values of the color resources.
	/// </summary>
	public class Theme
		: INotifyPropertyChanged
	{
		/// <summary>
		/// Static and read on every access of the mode-dependent properties below, so a change
		/// affects only later reads.
		/// </summary>
		public static bool DarkMode { get; set; }
		public static string DarkGray => "#5A6067";
		public static string LightGray => "#D3D3D3";

		public static string Black => "#000000";
		public static string White => "#FFFFFF";

		public static string PrimaryColor => "#3775f7";
		/// <summary>
		/// Each _N step maps to the lighter variant in light mode and the darker one in dark mode;
		/// with DarkMode false, PrimaryColor_40 returns PrimaryColor_Lighter_40.
		/// </summary>
		public static string PrimaryColor_80 => !DarkMode ? PrimaryColor_Lighter_80 : PrimaryColor_Darker_80;
		public static string PrimaryColor_60 => !DarkMode ? PrimaryColor_Lighter_60 : PrimaryColor_Darker_60;
		public static string PrimaryColor_40 => !DarkMode ? PrimaryColor_Lighter_40 : PrimaryColor_Darker_40;
		public static string PrimaryColor_20 => !DarkMode ? PrimaryColor_Lighter_20 : PrimaryColor_Darker_20;

		public static string PrimaryColor_Darker_20 => "#2C5DC5";
		public static string PrimaryColor_Darker_40 => "#214694";
		public static string PrimaryColor_Darker_60 => "#162E62";
		public static string PrimaryColor_Darker_80 => "#0A1731";

		public static string PrimaryColor_Lighter_20 => "#5F90F8";
		public static string PrimaryColor_Lighter_40 => "#87ACFA";
		public static string PrimaryColor_Lighter_60 => "#AFC7FB";
		public static string PrimaryColor_Lighter_80 => "#D7E3FD";

		/// <summary>
		/// Event is triggered when a property gets changed within this viewmodel.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Background and foreground swap together, so text stays the opposite of the background in
		/// either mode.
		/// </summary>
		public static string BackgroundPrimary => !DarkMode ? White : Black;
		public static string ForegroundPrimary => !DarkMode ? Black : White;
	}
}

namespace ObroLix.BRADELIA.WPF.Controls
{
	/// <summary>
	/// Interaction logic for FeedBackDlg.xaml
	/// </summary>
	public partial class FeedBackDlg
		: Window
	{
		public IMSuiteCommand Command { get; }

		public ImageSource LogoImage
		{
			get
			{
				// The logo is chosen by the prefix of the non-dev assembly name; any other prefix
				// returns null.
				string assemblyName = AssemblyFacade.Instance.AssemblyName_NonDev;

				if (assemblyName.StartsWith("BIMPro") == true)
				{
					return BradeLia.UI.Extensions.EmbeddedResource.BIMPRO_Logo.BitmapImage;
				}
				else if (assemblyName.StartsWith("HangerWorksPro") == true)
				{
					return BradeLia.UI.Extensions.EmbeddedResource.BraterioHangerWorks.BitmapImage;
				}

				return null;
			}
		}
		public int CharacterLimit { get { return (int)GetValue(CharacterLimitProperty); } set { SetValue(CharacterLimitProperty, value); } }
		/// <summary>
		/// Defaults to 1000; the callback refreshes the limit message and Submit state on each
		/// change, so setting 500 disables Submit for text already 600 characters long.
		/// </summary>
		public static readonly DependencyProperty CharacterLimitProperty = DependencyProperty.Register(nameof(CharacterLimit), typeof(int), typeof(FeedBackDlg), new PropertyMetadata(1000, updateCharacterLimitCallBack));

		public bool SendPostiveFeedback { get; }

		public FeedBackDlg(bool sendPostiveFeedback)
			: base()
		{
			this.MergeBradeLiaResourceDictionary();
			InitializeComponent();

			txtBlock_Description.Text = sendPostiveFeedback == true ? "What did you like?" : "Is there something we can do better?";
			// Runs once before any typing, so the empty-text warning shows and Submit starts
			// disabled.
			updateSubmitAndWarnings();

			SendPostiveFeedback = sendPostiveFeedback;

			// The command name records which kind of feedback opened the dialog, e.g. "Feedback -
			// Positive Clicked".
			Command = new BradeLiaCommand(BradeLiaProducts.CommandProduct) { SubGroup = "Internal Analytics", ModelName = string.Empty, ModelYear = Log.ApplicationYear, Name = $"Feedback - {(SendPostiveFeedback == true ? "Positive" : "Negative")} Clicked" };
		}

		/// <summary>
		/// Window.DragMove throws when the left button is no longer down; any such exception is
		/// ignored.
		/// </summary>
		private void DragMove(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if (e.ChangedButton == MouseButton.Left)
				{
					this.DragMove();
					e.Handled = true;
				}
			}
			catch
			{

			}
		}

		private void txtBox_FeedBack_TextChanged(object sender, TextChangedEventArgs e)
		{
			string currentText = txtBox_FeedBack.Text;

			updateSubmitAndWarnings();
		}

		/// <summary>
		/// Space, Return and Enter are blocked only while the box is empty, so the text cannot
		/// start with a blank or newline; later presses pass through.
		/// </summary>
		private void txtBox_FeedBack_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (txtBox_FeedBack.Text.Length == 0)
			{
				if (e.Key == Key.Space || e.Key == Key.Return || e.Key == Key.Enter)
				{
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// With the default limit of 1000: 0 characters shows the warning and disables Submit, 1 to
		/// 1000 enables it, and 1001 shows the limit message and disables it again. A disabled
		/// Submit is drawn at half opacity.
		/// </summary>
		private void updateSubmitAndWarnings()
		{
			var currentText = txtBox_FeedBack.Text;
			bool isEnabled = currentText.Length > 0;
			bool characterLimitExceeded = currentText.Length > CharacterLimit ? true : false;

			txtBlock_FeedBackWarning.Visibility = isEnabled == true ? Visibility.Collapsed : Visibility.Visible;
			txtBlock_CharacterLimitReached.Visibility = characterLimitExceeded == false ? Visibility.Collapsed : Visibility.Visible;

			btn_Submit.IsEnabled = isEnabled && !characterLimitExceeded;
			btn_Submit.Opacity = btn_Submit.IsEnabled == true ? 1 : 0.5;
		}

		private void Close(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private static void updateCharacterLimitCallBack(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			var feedBackDialog = dependencyObject as FeedBackDlg;
			// The callback is static and shared by all instances, so it returns for any object
			// that is not a FeedBackDlg.
			if (feedBackDialog == null)
			{
				return;
			}

			feedBackDialog.txtBlock_CharacterLimitReached.Text = $"*Character limit exceeded. No more than {feedBackDialog.CharacterLimit} characters allowed.";

			feedBackDialog.updateSubmitAndWarnings();
		}

		private void Submit(object sender, RoutedEventArgs e)
		{
			try
			{
				// Prefers the second-to-last tracked command, else the last; each field below then
				// falls back to the last command and finally to application defaults or an empty
				// string.
				var commandToSend = CommandStack.SecondToLastTracker?.Command ?? CommandStack.LastCommand;

				var productPrefix = CommandStack.LastCommand?.ProductPrefix ?? BradeLiaProducts.ApplicationProduct.Prefix;
				var category = "Feedback";
				var action = 1;
				var label = SendPostiveFeedback == true ? "Positive" : "Negative";
				var comment = txtBox_FeedBack.Text;
				var value = "0";
				var feedbackResult = label;
				var commandName = commandToSend?.Name ?? CommandStack.LastCommand?.Name ?? "";
				var subgroup = commandToSend?.SubGroup ?? CommandStack.LastCommand?.SubGroup ?? "";
				var productName = CommandStack.LastCommand?.Product ?? BradeLiaProducts.ApplicationProduct.Name;
				var modelName = commandToSend?.ModelName ?? CommandStack.LastCommand?.ModelName ?? "";
				var modelYear = commandToSend?.ModelYear ?? CommandStack.LastCommand?.ModelYear ?? Log.ApplicationYear;

				// Any exception from building or posting the event is swallowed.
				ChurnZeroClient.PostEvent(productPrefix, category, action, comment, value, feedbackResult, commandName, productName, subgroup, modelName, modelYear);
			}
			catch (Exception)
			{

			}

			// The dialog closes whether or not the post succeeded.
			Close();
		}
	}
}

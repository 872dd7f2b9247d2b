/*
 * Provides a base window with a borderless, transparent, theme-coloured look, a shared resource
 * dictionary and an optional control template. It tracks usage: each mouse press inside the window
 * appends a description of the pressed element to Clicks, the same list handed to the
 * ResultTracker built at construction. When the window closes, its handlers are detached and
 * Dispose stores the click count on the tracked command before disposing the tracker. Changes to
 * the window's content refresh VersionString.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BradeLia.Common.Products;
using BradeLia.UI.Extensions;
using BradeLia.Logging.Commands;
using BradeLia.Logging.Analytics;
using CydeVio;

namespace ObroLix.BRADELIA.WPF.Controls
{
	public class BIMProWindow
		: Window, IDisposable
	{
		/// <summary>
		/// None is described as "Canceled", not by its own name.
		/// </summary>
		public enum ExitState
		{
			[Description("Canceled")]
			None,
			[Description("Save And Close")]
			SaveAndClose,
			[Description("Save And Run")]
			SaveAndRun
		}

		/// <summary>
		/// Loaded once by the first window and then merged into every later window's resources.
		/// </summary>
		public static ResourceDictionary BimProResources { get; private set; }
		public string VersionString { get; private set; }
		public ResultTracker Tracker { get; private set; }
		private AssemblyName AssemblyName { get; }

		public static readonly DependencyProperty MinimizeVisibilityProperty = DependencyProperty.Register(nameof(MinimizeVisibility), typeof(Visibility), typeof(BIMProWindow), new PropertyMetadata(Visibility.Visible));
		public static readonly DependencyProperty ThumbsUpDownVisibilityProperty = DependencyProperty.Register(nameof(ThumbsUpDownVisibility), typeof(Visibility), typeof(BIMProWindow), new PropertyMetadata(Visibility.Visible));
		public static readonly DependencyProperty SubtitleProperty = DependencyProperty.Register(nameof(Subtitle), typeof(object), typeof(BIMProWindow), new PropertyMetadata(null));


		public DependencyPropertyDescriptor ContentPropertyDescriptor
		{
			get
			{
				return DependencyPropertyDescriptor.FromProperty(ContentProperty, typeof(Window));
			}
		}

		public bool CloseOnEscapeKeyDown { get; set; } = true;

		public Visibility MinimizeVisibility { get { return (Visibility)GetValue(MinimizeVisibilityProperty); } set { SetValue(MinimizeVisibilityProperty, value); } }
		public Visibility ThumbsUpDownVisibility { get { return (Visibility)GetValue(ThumbsUpDownVisibilityProperty); } set { SetValue(ThumbsUpDownVisibilityProperty, value); } }
		public object Subtitle { get { return GetValue(SubtitleProperty); } set { SetValue(SubtitleProperty, value); } }

		/// <summary>
		/// Initialized before the constructor body runs, so initializeTracker can pass this same
		/// list to both the command and the tracker.
		/// </summary>
		public List<string> Clicks { get; private set; } = new();

		public BIMProWindow()
			: base()
		{
			initializeTracker();

			AssemblyName = Assembly.GetExecutingAssembly().GetName();

			this.MinHeight = 100;
			this.MinWidth = 200;

			// WPF requires WindowStyle.None when AllowsTransparency is true; the other order of
			// these settings would throw.
			this.WindowStyle = WindowStyle.None;
			this.AllowsTransparency = true;
			this.BorderThickness = new Thickness(1);
			this.BorderBrush = Brushes.Black;
			this.ResizeMode = ResizeMode.CanResizeWithGrip;

			// The theme strings are converted once here, so toggling DarkMode later does not
			// restyle an open window.
			this.Background = new BrushConverter().ConvertFrom(Theme.BackgroundPrimary) as Brush;
			this.Foreground = new BrushConverter().ConvertFrom(Theme.ForegroundPrimary) as Brush;

			// The dictionary must be loaded before the template lookup, which otherwise finds
			// nothing and keeps the default template.
			AddBradeliaResourceDictionary();
			SetContentToBIMProWindow();

			this.ContentPropertyDescriptor?.AddValueChanged(this, OnWindowContentChanged);

			this.KeyDown += Window_KeyDown;
			this.PreviewMouseDown += IncrementClickCount;
			this.Closed += Window_Closing;
			this.Initialized += Window_Initialized;

			this.FontFamily = new FontFamily(new Uri(Icons.SFProFontPath), Icons.SFProFontName);
		}

		/// <summary>
		/// Returns quietly when there is no tracker; any exception while recording ClickCount or
		/// disposing is swallowed.
		/// </summary>
		public virtual void Dispose()
		{
			try
			{
				if (Tracker == null)
				{
					return;
				}

				if (Tracker.Command is BradeLiaCommand bradeliaCommand)
				{
					bradeliaCommand.AdditionalProperties["ClickCount"] = Clicks.Count;
				}

				Tracker.Dispose();
			}
			catch
			{

			}
		}

		private void initializeTracker()
		{
			// The "Clicks" entry references the live list, so clicks recorded later are visible
			// through the command too.
			var command = new BradeLiaCommand(BradeLiaProducts.ApplicationProduct) { SubGroup = "UI", Name = GetType().Name, ModelYear = CommandStack.ModelYear, ModelName = CommandStack.ModelName, AdditionalProperties = new Dictionary<string, object>() { { nameof(Clicks), Clicks } } };
			Tracker = new(command, Clicks, false);
		}

		/// <summary>
		/// Attached to Closed, so it runs after the window has closed; it unhooks every handler the
		/// constructor added, then disposes.
		/// </summary>
		private void Window_Closing(object sender, EventArgs e)
		{
			this.KeyDown -= Window_KeyDown;
			this.PreviewMouseDown -= IncrementClickCount;
			this.Closed -= Window_Closing;
			this.Initialized -= Window_Initialized;
			this.ContentPropertyDescriptor?.RemoveValueChanged(this, OnWindowContentChanged);

			Dispose();
		}

		private void IncrementClickCount(object sender, MouseButtonEventArgs e)
		{
			if (e?.Source is not FrameworkElement source)
			{
				return;
			}

			try
			{
				// A button named btnOk with content OK gives "btnOk
				// System.Windows.Controls.Button: OK"; an unnamed element loses the leading space
				// through Trim.
				var combinedName = $"{source.Name} {source}".Trim();
				var rv = !string.IsNullOrEmpty(combinedName) ? combinedName : e.OriginalSource?.ToString() ?? sender.ToString();

				Clicks.Add(rv);
			}
			catch
			{

			}
		}

		private void OnWindowContentChanged(object sender, EventArgs e)
		{
			setVersion();
		}

		private void SetContentToBIMProWindow()
		{
			// Null when the dictionary is missing, lacks the "bimProWindow" key, or holds
			// something other than a ControlTemplate.
			var template = (BimProResources?.Contains("bimProWindow") ?? false) ? BimProResources["bimProWindow"] as ControlTemplate : null;

			if (template != null)
			{
				this.Template = template;
			}
		}

		private void AddBradeliaResourceDictionary()
		{
			if (BimProResources == null)
			{
				BimProResources = WPFExtensions.GetBradeLiaResourceDictionary();
			}

			if (this.Resources?.MergedDictionaries != null)
			{
				this.Resources.MergedDictionaries.Add(BimProResources);
			}
		}

		private void setVersion()
		{
			var version = AssemblyName?.Version.ToString() ?? string.Empty;

			VersionString = $"{BradeLiaProducts.ApplicationProduct?.Name}: {version}";
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter always sets ShowInTaskbar and also activates the window when Ctrl is held;
			// Escape closes only if CloseOnEscapeKeyDown is true.
			switch (e.Key)
			{
				case Key.Enter:
					{
						if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
						{
							this.Activate();
						}

						ShowInTaskbar = true;
					}
					break;
				case Key.Escape:
					if (this.CloseOnEscapeKeyDown)
					{
						this.Close();
					}
					break;
			}
		}

		private void Window_Initialized(object sender, EventArgs e)
		{
			// Set during initialization so the window opens centred on the screen.
			this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}
	}
}

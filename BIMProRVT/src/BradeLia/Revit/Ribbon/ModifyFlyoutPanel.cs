/*
 * Adds a product-specific custom panel to Revit's Modify ribbon tab, and hides that panel and the
 * product's own ribbon tabs while a family document is active. The constructor builds either the
 * BIMPro panel or the HangerWorks Legacy panel, chosen by the application product name, and keeps
 * it in a property. It then hooks the IsVisibleChanged event of a matching panel.
 * SetModifyFlyOutButtonVisibilities is called with the current document and records in
 * _isNotFamilyEditor whether it is a family document. The event handler reuses that stored flag,
 * so later visibility changes made by the host are overridden. Each button is wired to
 * RevitCommandHandler, which runs an action and reports exceptions in a task dialog.
 */
using System;
using System.Linq;

using BradeLia.Common.Products;
using BradeLia.UI.Extensions;
using BradeLia.Fab.Authentication;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Windows;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using RibbonPanel = Autodesk.Windows.RibbonPanel;
using RibbonButton = Autodesk.Windows.RibbonButton;


namespace BradeLia.Revit.Ribbon
{
    public class ModifyFlyoutPanel
    {
        /// <summary>
        /// Set only by createCustomFpPanel, so it stays null unless the BIMPro panel was built.
        /// </summary>
        internal RibbonPanel CustomRibbonPanelBIM { get; private set; }
        /// <summary>
        /// Set only by createBrateRioCustomPanel; while it is null, SetRibbonPanelVisibility
        /// returns without doing anything.
        /// </summary>
        private RibbonPanel CustomRibbonPanelHW { get; set; }
        /// <summary>
        /// Looked up again from ComponentManager.Ribbon on every access and null when no tab has
        /// the Id "Modify", which is why its callers check for null first.
        /// </summary>
        private RibbonTab ModifyTab => ComponentManager.Ribbon.Tabs.FirstOrDefault(x => x.Id == "Modify");
        private const string BIMTabName = "BIMPro";
        /// <summary>
        /// Starts true, so before the first call to SetModifyFlyOutButtonVisibilities the event
        /// handler treats Revit as outside the family editor.
        /// </summary>
        private bool _isNotFamilyEditor = true;

        //use fabpro_shr to display item number button, revision dialog
        private string CustomPanelId =>(BradeLiaProducts.ApplicationProduct.Name == BIMTabName) ? "fabpro_shr" : "ID_BRATERIO_CUSTOMPANEL";
        /// <summary>
        /// Handed to every RevitCommandHandler created for the panel buttons.
        /// </summary>
        private Autodesk.Revit.UI.UIControlledApplication _uiApp;
        public ModifyFlyoutPanel(Autodesk.Revit.UI.UIControlledApplication uiApp) {
            _uiApp = uiApp;
            if (ModifyTab != null)
            {
                // Matches on the product name string; any product other than the two listed cases
                // gets no panel.
                switch (BradeLiaProducts.ApplicationProduct.Name)
                {
                    case BIMTabName:
                            ModifyTab.Panels.Add(createCustomFpPanel());
                        break;
                    case "HangerWorks Legacy":
                        ModifyTab.Panels.Add(createBrateRioCustomPanel());
                        break;
                    default:
                        break;
                }
            }
            // This runs even when no panel was added; without a Modify tab it does nothing.
            TrySetVisibilityChangedHandler();
        }
    
        internal void SetModifyFlyOutButtonVisibilities(Document doc)
        {
            // A null document counts as not being in the family editor, so with no document open
            // the flag is true and the tabs stay visible. For a family document it is false.
            bool isNotFamilyEditor = (doc == null || !doc.IsFamilyDocument);
            // Stored because ModifyFlyoutPanel_IsVisibleChanged has no document of its own and
            // needs the last known state.
            _isNotFamilyEditor = isNotFamilyEditor;

            // Compares product objects rather than names; for any other product nothing on the
            // ribbon is changed.
            if (BradeLiaProducts.ApplicationProduct == BradeLiaProducts.BIMPro ||
                BradeLiaProducts.ApplicationProduct == BradeLiaProducts.HangerWorks_Legacy)
            {
                // Used as a substring match below, so a tab named "HangerWorks Legacy" also
                // matches "HangerWorks".
                string tabname = BradeLiaProducts.ApplicationProduct == BradeLiaProducts.BIMPro
                    ? BIMTabName
                    : "HangerWorks";

                // Update the ribbon tab visibility for applicable Ribbon Tabs.
                ComponentManager.Ribbon.Tabs
                    .Where(ribbonTab => ribbonTab.Name != null && ribbonTab.Name.Contains(tabname)) // Pre-filter
                    .ToList() // Materialize the filtered items
                    .ForEach(ribbonTab =>
                    {
                        // Tabs take the family-editor flag directly, while the panel below also
                        // factors in RibbonBuilder.VisibilityDefault.
                        ribbonTab.IsVisible = isNotFamilyEditor;
                    });

                // Update visibility for the specific ribbon panel
                if (BradeLiaProducts.ApplicationProduct == BradeLiaProducts.BIMPro)
                {
                    // Only the panel for the current product is updated, because only one of the
                    // two panel properties is set.
                    SetRibbonPanelVisibility(CustomRibbonPanelBIM, isNotFamilyEditor);
                }
                else
                {
                    SetRibbonPanelVisibility(CustomRibbonPanelHW, isNotFamilyEditor);
                }
            }
        }

        /// <summary>
        /// Applies one visibility value to a panel and to its top-level items.
        /// </summary>
        private void SetRibbonPanelVisibility(RibbonPanel ribbonPanel, bool isNotFamilyEditor)
        {
            if (ribbonPanel == null) return;

            // The non-short-circuit & evaluates both operands, and the result is true only when
            // both are true. For example, a default of true in a family document gives false.
            ribbonPanel.IsVisible = (RibbonBuilder.VisibilityDefault()) & isNotFamilyEditor;

            // Covers only the top-level items, which are the row panels and the row break, not the
            // buttons nested inside the rows.
            foreach (var item in ribbonPanel.Source.Items)
            {
                item.IsVisible = (RibbonBuilder.VisibilityDefault()) & isNotFamilyEditor;
            }
        }

        private void TrySetVisibilityChangedHandler()
        {
            // The null-conditional with "?? false" skips panels whose source has no Id, and only
            // the first panel whose Id contains CustomPanelId is hooked.
            var customPanel = ModifyTab?.Panels.FirstOrDefault(panel => panel.Source.Id?.Contains(CustomPanelId) ?? false);
            if (customPanel != null)
            {
                // Each ModifyFlyoutPanel instance adds its own subscription here.
                customPanel.IsVisibleChanged += ModifyFlyoutPanel_IsVisibleChanged;
            }
        }

        /// <summary>
        /// Whenever the host changes the panel's visibility, this puts it back to the default
        /// value, while keeping the panel hidden in the family editor.
        /// </summary>
        private void ModifyFlyoutPanel_IsVisibleChanged(object sender, EventArgs e)
        {
            // Ignores senders that are not RibbonPanel instances or whose source Id does not
            // contain CustomPanelId.
            if ((sender as RibbonPanel) is RibbonPanel panel && panel.Source.Id != null &&
                panel.Source.Id.Contains(CustomPanelId))
            {
                // Uses the flag from the most recent SetModifyFlyOutButtonVisibilities call, or
                // true if it has not yet been called.
                panel.IsVisible = RibbonBuilder.VisibilityDefault() & _isNotFamilyEditor;
            }
        }

        public enum BtnType { None, ViewSpool, BreakSpool, CreateSpool, InventoryPush, SpoolsPush, SelectAllLike, ManageSpools, ItemNumber }
    
        /// <summary>
        /// Builds the HangerWorks panel as two rows: 32-pixel icon buttons on top and their text
        /// labels underneath.
        /// </summary>
        private RibbonPanel createBrateRioCustomPanel()
        {
            string panelName = "BRATERIO";
            string customPanelId = "ID_BRATERIO_CUSTOMPANEL";
            RibbonPanelSource panelSource = new RibbonPanelSource() { Title = panelName, IsSlideOutPanelVisible = true };
            // Starts hidden; it appears only once SetRibbonPanelVisibility or the IsVisibleChanged
            // handler turns it on.
            RibbonPanel btnPanel = new RibbonPanel() { Source = panelSource, IsVisible = false, IsEnabled = true };
            RibbonSubPanelSource pBtnSource1 = new RibbonSubPanelSource() { Description = null, Id = customPanelId, Name = null, Tag = null, UID = null };
            RibbonSubPanelSource pBtnSource2 = new RibbonSubPanelSource() { Description = null, Id = customPanelId, Name = null, Tag = null, UID = null };
            // Row 1 is 32 high to hold the large buttons, and row 2 is 16 high for the labels.
            RibbonRowPanel pRow1 = new RibbonRowPanel { Height = 32, IsEnabled = true, IsVisible = true, Source = pBtnSource1 };
            RibbonRowPanel pRow2 = new RibbonRowPanel { Height = 16, IsEnabled = true, IsVisible = true, Source = pBtnSource2 };
            RibbonSeparator sep1 = new RibbonSeparator();
            // A spacer separator puts a gap between the two columns in each row.
            sep1.SeparatorStyle = RibbonSeparatorStyle.Spacer;

            // An HBITMAP handle from an embedded resource, converted into a WPF BitmapSource
            // scaled to 32 by 32.
            IntPtr img_bkgrd = BradeLia.UI.Extensions.EmbeddedResource.RunOfHangers_32.IntPtr;
          RibbonButton pButtonHanger = new RibbonButton
            {
                Name = "Hangers",
                LargeImage = Imaging.CreateBitmapSourceFromHBitmap(img_bkgrd, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(32, 32)),
                Id = "ID_BRATERIO_CREATEHANGERS",
                AllowInStatusBar = true,
                AllowInToolBar = true,
                GroupLocation = RibbonItemGroupLocation.Single,
                MinHeight = 0,
                MinWidth = 0,
                Height = 32,
                Width = 32,
                IsEnabled = true,
                IsVisible = true,
                IsCheckable = true,
                ShowImage = true,
                ShowText = true,
                Size = RibbonItemSize.Large,
                ResizeStyle = RibbonItemResizeStyles.HideText
            };
            // The action is empty, so clicking the button runs nothing.
            pButtonHanger.CommandHandler = new RevitCommandHandler(_uiApp, () => {return;});

            img_bkgrd = BradeLia.UI.Extensions.EmbeddedResource.Select_32.IntPtr;
            RibbonButton pButtonSelect = new RibbonButton
            {
                Name = "Select",
                LargeImage = Imaging.CreateBitmapSourceFromHBitmap(img_bkgrd, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(32, 32)),
                Id = "ID_BRATERIO_SELECTHANGERS",
                AllowInStatusBar = true,
                AllowInToolBar = true,
                GroupLocation = RibbonItemGroupLocation.Single,
                MinHeight = 0,
                MinWidth = 0,
                Height = 32,
                Width = 32,
                IsEnabled = true,
                IsVisible = true,
                IsCheckable = true,
                ShowImage = true,
                ShowText = true,
                Size = RibbonItemSize.Large,
                ResizeStyle = RibbonItemResizeStyles.HideText
            };
            pButtonSelect.CommandHandler = new RevitCommandHandler(_uiApp, () => {return;});
        
            // Button, spacer, button; row 2 follows the same pattern so each label sits in the
            // column of its button.
            pRow1.Source.Items.Add(pButtonHanger);
            pRow1.Source.Items.Add(sep1);
            pRow1.Source.Items.Add(pButtonSelect);

            btnPanel.Source.Items.Add(pRow1);
            // The row break makes the next row start on a new line below row 1.
            btnPanel.Source.Items.Add(new RibbonRowBreak());

            // The "\n" splits the label over two lines.
            RibbonLabel hangerLabel = new RibbonLabel { Text = "Run Of\nHangers" };
            RibbonLabel selectLabel = new RibbonLabel { Text = "Select" };

            pRow2.Source.Items.Add(hangerLabel);
            pRow2.Source.Items.Add(sep1);
            pRow2.Source.Items.Add(selectLabel);

            btnPanel.Source.Items.Add(pRow2);

            // Kept so SetModifyFlyOutButtonVisibilities can reach this panel later.
            CustomRibbonPanelHW = btnPanel;

            return btnPanel;
        }
    
        /// <summary>
        /// Builds the BIMPro panel. Row 1 always holds Select All Like and Item Number, and the
        /// spool buttons appear only when the BimProClassic feature is enabled.
        /// </summary>
        internal RibbonPanel createCustomFpPanel()
        {
            bool themeIsLight = false;
            // In the light theme the resources named _Dark are chosen for every icon below.
            themeIsLight = (UIThemeManager.CurrentTheme == UITheme.Light) ? true : false;
            string panelName = BIMTabName;
            string customPanelId = "fabpro_shr";
            // The source Id "fabpro_shr" equals CustomPanelId for BIMPro, so
            // TrySetVisibilityChangedHandler can find this panel.
            RibbonPanelSource panelSource = new RibbonPanelSource() { Title = panelName, Id = customPanelId, IsSlideOutPanelVisible = true,
                                        Description = null, DialogLauncher = null, UID = null, Tag = null, Name = null};
            RibbonSubPanelSource pBtnSource1 = new RibbonSubPanelSource() { Description = null, Id = customPanelId, Name = null, Tag = null, UID = null };
            RibbonSubPanelSource pBtnSource2 = new RibbonSubPanelSource() { Description = null, Id = customPanelId, Name = null, Tag = null, UID = null };
            // Hidden at creation, like the HangerWorks panel.
            RibbonPanel btnPanel = new RibbonPanel() { Source = panelSource, IsVisible = false, IsEnabled = true};
            RibbonRowPanel pRow1 = new RibbonRowPanel { Height = 32, Id = "pRow1", IsEnabled = true, IsVisible = true, Source = pBtnSource1 };
            RibbonRowPanel pRow2 = new RibbonRowPanel { Height = 32, Id = "pRow2", IsEnabled = true, IsVisible = true, Source = pBtnSource2 };
            // Invisible separators keep neighbouring buttons apart without drawing a line.
            RibbonSeparator sep1 = new RibbonSeparator { SeparatorStyle = RibbonSeparatorStyle.Invisible };

            //Select All Like Row 1
            IntPtr img_bkgrd = (themeIsLight) ? BradeLia.UI.Extensions.EmbeddedResource.SelectAll_32_Dark.IntPtr : BradeLia.UI.Extensions.EmbeddedResource.SelectAll_32.IntPtr;
            string btn_name = "Select All\nLike";
            // Text is empty; the visible label comes from Name, where "\n" puts "Like" on a second
            // line.
            RibbonButton pButtonSelectAllLike = createPanelButton(img_bkgrd, btn_name, "id_fpselectalllike", string.Empty, BtnSize.Large);
            pButtonSelectAllLike.CommandHandler = new RevitCommandHandler(_uiApp, () => {return;});
            pRow1.Source.Items.Add(pButtonSelectAllLike);
            pRow1.Source.Items.Add(sep1);

            //Manage spool drafts
            if (BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.BimProClassic))
            {
                // Reached only when the BimProClassic feature is enabled, placing Manage Spools
                // between Select All Like and Item Number.
                img_bkgrd = (themeIsLight) ? BradeLia.UI.Extensions.EmbeddedResource.SpoolManager_32_Dark.IntPtr : BradeLia.UI.Extensions.EmbeddedResource.SpoolManager_32.IntPtr;
                btn_name = "Manage Spools";
                // The same variable is reused for each new button; each button has already been
                // added to its row before the variable is overwritten.
                pButtonSelectAllLike = createPanelButton(img_bkgrd, btn_name, "id_fpmanageSpools", "", BtnSize.Large);
                pButtonSelectAllLike.CommandHandler = new RevitCommandHandler(_uiApp, () => { return; });
                pRow1.Source.Items.Add(pButtonSelectAllLike);
                pRow1.Source.Items.Add(sep1);
            }
            
            //Item Number
            img_bkgrd = (themeIsLight) ? BradeLia.UI.Extensions.EmbeddedResource.ItemNumber_32_Dark.IntPtr : BradeLia.UI.Extensions.EmbeddedResource.ItemNumber_32.IntPtr;
            btn_name = "Item Number";
            pButtonSelectAllLike = createPanelButton(img_bkgrd, btn_name, "id_fpitemNumber", "", BtnSize.Large);
            pButtonSelectAllLike.CommandHandler = new RevitCommandHandler(_uiApp, () => { return; });
            pRow1.Source.Items.Add(pButtonSelectAllLike);

            btnPanel.Source.Items.Add(pRow1);
            // The row break is added even when row 2 is left out below.
            btnPanel.Source.Items.Add(new RibbonRowBreak());

            //Spool Buttons Row
            if (BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.BimProClassic))
            {
                //Create Spool Row 2
                img_bkgrd = (themeIsLight) ? BradeLia.UI.Extensions.EmbeddedResource.CreateSpool_32_Dark.IntPtr : BradeLia.UI.Extensions.EmbeddedResource.CreateSpool_32.IntPtr;
                btn_name = "Create Spool";
                pButtonSelectAllLike = createPanelButton(img_bkgrd, btn_name, "id_fpcreatespool", "", BtnSize.Large);
                pButtonSelectAllLike.CommandHandler = new RevitCommandHandler(_uiApp, () => { return; });
                pRow2.Source.Items.Add(pButtonSelectAllLike);
                pRow2.Source.Items.Add(sep1);

                //Break Spool
                img_bkgrd = (themeIsLight) ? BradeLia.UI.Extensions.EmbeddedResource.BreakSpool_32_Dark.IntPtr : BradeLia.UI.Extensions.EmbeddedResource.BreakSpool_32.IntPtr;
                btn_name = "Break Spool";
                pButtonSelectAllLike = createPanelButton(img_bkgrd, btn_name, "id_fpbreakspool", "", BtnSize.Large);
                pButtonSelectAllLike.CommandHandler = new RevitCommandHandler(_uiApp, () => { return; });
                pRow2.Source.Items.Add(pButtonSelectAllLike);
                pRow2.Source.Items.Add(sep1);

                // Row 2 joins the panel only when the feature is enabled; otherwise the panel has
                // row 1 alone.
                btnPanel.Source.Items.Add(pRow2);
            }
            
            CustomRibbonPanelBIM = btnPanel;

            return btnPanel;
        }

        /// <summary>
        /// Creates a ribbon button whose image size and layout follow buttonSize. For any size
        /// other than Small or Large, result stays null.
        /// </summary>
        private RibbonButton createPanelButton(IntPtr icon, string buttonName, string id, string text, BtnSize buttonSize)
        {
            RibbonButton result = null;
            switch (buttonSize)
            {
                case BtnSize.Small:
                    // Small buttons scale the bitmap to 16 by 16 into Image, with Standard size
                    // and vertical orientation.
                    result = new RibbonButton
                    {
                        Name = buttonName,
                        Image = Imaging.CreateBitmapSourceFromHBitmap(icon, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(16, 16)),
                        Id = id,
                        AllowInStatusBar = true,
                        AllowInToolBar = true,
                        GroupLocation = RibbonItemGroupLocation.Single,
                        MinHeight = 0,
                        MinWidth = 0,
                        Height = 16,
                        Width = 16,
                        IsEnabled = true,
                        IsVisible = true,
                        IsCheckable = true,
                        ShowImage = true,
                        ShowText = true,
                        Orientation = System.Windows.Controls.Orientation.Vertical,
                        Text = text,
                        Size = RibbonItemSize.Standard,
                        ResizeStyle = RibbonItemResizeStyles.HideText
                    };
                    break;
                case BtnSize.Large:
                    // Large buttons scale the bitmap to 32 by 32 into LargeImage and use Large
                    // size.
                    result = new RibbonButton
                    {
                        Name = buttonName,
                        LargeImage = Imaging.CreateBitmapSourceFromHBitmap(icon, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(32, 32)),
                        Id = id,
                        AllowInStatusBar = true,
                        AllowInToolBar = true,
                        GroupLocation = RibbonItemGroupLocation.Single,
                        MinHeight = 0,
                        MinWidth = 0,
                        Height = 32,
                        Width = 32,
                        IsEnabled = true,
                        IsVisible = true,
                        IsCheckable = true,
                        ShowImage = true,
                        ShowText = true,
                        Text = text,
                        Size = RibbonItemSize.Large,
                        ResizeStyle = RibbonItemResizeStyles.HideText
                    };
                    break;
            }
            return result;
        }


        /// <summary>
        /// A WPF ICommand that lets a ribbon button run a delegate.
        /// </summary>
        public class RevitCommandHandler : System.Windows.Input.ICommand
        {
            private readonly UIControlledApplication _uiApp;
            private readonly Action _execute;

            public RevitCommandHandler(UIControlledApplication uiApp, Action execute)
            {
                _uiApp = uiApp;
                _execute = execute;
            }

            /// <summary>
            /// Always true, so the command never disables its button.
            /// </summary>
            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter)
            {
                try
                {
                    // A null action makes the click do nothing.
                    _execute?.Invoke();
                }
                catch (Exception ex)
                {
                    // Exceptions are caught and shown in a Revit task dialog with their message,
                    // so they do not propagate out of the ribbon click.
                    Autodesk.Revit.UI.TaskDialog.Show("Error", $"Command execution failed: {ex.Message}");
                }
            }

            public event EventHandler CanExecuteChanged;
        }
    }
}

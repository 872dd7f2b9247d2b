using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Autodesk.Windows;
using BradeLia.UI.Extensions;

namespace BradeLia.Revit.Ribbon
{
    /// <summary>
    /// Describes one ribbon button and its icons for both the light and the dark theme.
    /// </summary>
    public class BradeLiaButton
    {
        /// <summary>
        /// Name of the Button (A unique string that identifies the button.)
        /// </summary>
        public string ButtonName { get; set; }

        /// <summary>
        /// A unique string that identifies the button.
        /// </summary>
        public string ButtonID { get; set; }

        /// <summary>
        /// Behaviors for resolving the visibility of the button.
        /// </summary>
        public Func<bool> VisibilityPredicate { get; set; }

        /// <summary>
        /// A unique string that identifies the Group this button may belong to.
        /// </summary>
        public string GroupName { get; set; }


        //Ribbon button properties
        public string ToolTip { get; set; }
        public IntPtr SmallIcon { get; set; }
        public IntPtr LargeIcon { get; set; }
        public IntPtr LargeDarkIcon { get; set; }
        public IntPtr SmallDarkIcon { get; set; }
        public Action RefreshButton { get; set; }

        /// <summary>
        /// The priority of the button when it is added to the ribbon. Lower numbers indicate an earlier sort spot;
        /// Buttons may share the same number and are added in the order provided by the ribbon manager.
        /// </summary>
        public double Order { get; set; } = Double.MaxValue;



        /// <summary>
        /// Updates the theme of the button (Light/Dark Revit Theme)
        /// </summary>
        /// <param name="isDarkTheme"></param>
        public virtual void UpdateTheme(bool isDarkTheme)
        {
            RibbonItem ribbonButton;

            // A split button is looked up by group, split and button name, and any other button by
            // group and ButtonID.
            if (this is BradeLiaSplitButton splitButton)
            {
                ribbonButton = RibbonUtils.GetSplitButton(splitButton.GroupName, splitButton.SplitName, splitButton.ButtonName);
            }
            else
            {
                // If the lookup does not find a RibbonButton, the cast gives null and the icons
                // are left unchanged.
                ribbonButton = RibbonUtils.GetButton(GroupName, ButtonID) as Autodesk.Windows.RibbonButton;
            }

            if (ribbonButton != null)
            {
                IntPtr largeIconToUse = isDarkTheme ? LargeDarkIcon : LargeIcon;
                // A zero dark handle leaves the current image as it is, since SetIcons skips zero
                // handles.
                IntPtr smallIconToUse = isDarkTheme ? SmallDarkIcon : SmallIcon;

                SetIcons(ribbonButton, largeIconToUse, smallIconToUse);
            }
        }

        /// <summary>
        /// A zero handle leaves that image slot unchanged instead of clearing it.
        /// </summary>
        protected void SetIcons(RibbonItem ribbonButton, IntPtr largeIcon, IntPtr smallIcon)
        {
            if (largeIcon != IntPtr.Zero)
            {
                // The bitmap keeps the size of the source image, as no scaling options are given.
                var largeIconBitmap = Imaging.CreateBitmapSourceFromHBitmap(largeIcon, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                if (largeIconBitmap != null)
                {
                    ribbonButton.LargeImage = largeIconBitmap;
                }
            }

            if (smallIcon != IntPtr.Zero)
            {
                var smallIconBitmap = Imaging.CreateBitmapSourceFromHBitmap(smallIcon, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                if (smallIconBitmap != null)
                {
                    ribbonButton.Image = smallIconBitmap;
                }
            }
        }
    }

    /// <summary>
    /// A Ribbon button that contains a dropdown list of commands.
    /// </summary>
    internal class BradeLiaSplitButton : BradeLiaButton
    {
        /// <summary>
        /// Name of the SplitButton
        /// </summary>
        public string SplitName { get; set; }
    }

    /// <summary>
    /// A Ribbon button that displays a Small or Large Image and small Text.
    /// </summary>
    internal class BradeLiaStackedButton : BradeLiaButton
    {
    }

    /// <summary>
    /// A Ribbon button that displays a Small or Large Image and small Text.
    /// </summary>
    internal class BradeLiaStackedButtonThree : BradeLiaButton
    {
    }

    /// <summary>
    /// A Ribbon button that containes a dropdown list of commands and displays a Small or Large Image and small Text.
    /// </summary>
    internal class BradeLiaStackedSplitButton : BradeLiaSplitButton
    {
    }
}

/*
 * Shows an InfoCenter balloon built from a result item marked as new, carrying the given category,
 * title and optional link.
 */
using Autodesk.Internal.InfoCenter;
using System;
using Autodesk.Windows;

namespace SolmeRia.Revit
{
    public static class BalloonManager
    {
        public static void ShowBalloon(string category, string title, Uri uri = null)
        {
            var result = new ResultItem()
            {
                IsNew = true,
                Category = category,
                Title = title,
                Uri = uri
            };

            ComponentManager.InfoCenterPaletteManager.ShowBalloon(result);
        }
    }
}

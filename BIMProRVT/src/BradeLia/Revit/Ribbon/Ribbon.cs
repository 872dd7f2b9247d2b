/*
 * Ribbon button settings: where a button may be used (project, family or always), and whether it
 * is small or large.
 */
using Autodesk.Revit.UI;
using BradeLia.Common.Attributes;
using BradeLia.Common.Products;
using System;
using System.Drawing;
using Button = System.Windows.Forms.Button;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;

namespace BradeLia.Revit.Ribbon
{
    [Flags]
    public enum BtnAccess
    {
        Project = 0,
        Family = 1,
        Always = 2
    }

    enum BtnSize { Small, Large }
}

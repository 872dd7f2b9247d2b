/*
 * Exported strut nut named "Strut Nut" with the green color code. Its constructor that takes
 * values is private, so every instance carries these defaults.
 */
using System.ComponentModel.Composition;
using static DirectShapeControl.Static.Constants.Anchors;

namespace DirectShapeControl.Model.Hardware.StrutNuts
{
    [Export(typeof(StrutNut))]
    class DefaultStrutNut : StrutNut
    {
        public DefaultStrutNut() : this("Strut Nut", "Strut Nut", ColorCodes.GREEN)
        {
        }

        private DefaultStrutNut(string name, string description, string colorCode) : base(name, description, colorCode)
        {
        }
    }
}

// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
namespace Autodesk.Revit.DB
{
    /// <summary>An RGB colour.</summary>
    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }
}

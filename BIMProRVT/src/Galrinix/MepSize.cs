namespace Galrinix
{
    /// <summary>
    /// Cross-section size of an MEP element in decimal feet. A round element has equal width and
    /// height (its diameter).
    /// </summary>
    public class MepSize
    {
        public double Width { get; }
        public double Height { get; }

        public MepSize(double width, double height)
        {
            Width = width;
            Height = height;
        }
    }
}

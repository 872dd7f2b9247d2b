namespace DirectShapeControl.Model.Rules
{
    /// <summary>
    /// A pipe slope offered to the placement rules, as read from the pipe settings (rise over run).
    /// </summary>
    public class InchesPerFeetSlope
    {
        public double Slope { get; }

        public InchesPerFeetSlope(double slope)
        {
            Slope = slope;
        }
    }
}

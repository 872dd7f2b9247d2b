/*
 * Derives from MeasurementTextBox and adds nothing; it is marked obsolete in favor of
 * MeasurementTextBox.
 */
using System;

namespace BradeLia.UI.Controls
{
    [Obsolete("Use MeasurementTextBox")]
    public class AngleTextBox : MeasurementTextBox
    {
        public AngleTextBox()
        {
        }
    }
}

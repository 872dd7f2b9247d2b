using System;
using System.Drawing;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Common.Interfaces;
using Color = Autodesk.Revit.DB.Color;

namespace ObroLix.DrawingAndProductivity
{
    /// <summary>
    /// Class for properties
    /// </summary>
    /// <seealso cref="BradeLia.Common.Interfaces.IColorSetting" />
    public class ServiceColorSetting : IColorSetting
    {
        /// <summary>
        /// Gets or sets the name of the service.
        /// </summary>
        /// <value>
        /// The name of the service.
        /// </value>
        public string ServiceName { get; set; }
        /// <summary>
        /// Gets or sets the r.
        /// </summary>
        /// <value>
        /// The r.
        /// </value>
        public int R { get; set; }
        /// <summary>
        /// Gets or sets the g.
        /// </summary>
        /// <value>
        /// The g.
        /// </value>
        public int G { get; set; }
        /// <summary>
        /// Gets or sets the b.
        /// </summary>
        /// <value>
        /// The b.
        /// </value>
        public int B { get; set; }
        /// <summary>
        /// Gets or sets the hexcode.
        /// </summary>
        /// <value>
        /// The hexcode.
        /// </value>
        public string HexCode { get; set; }
        /// <summary>
        /// Gets or sets the name of the color.
        /// </summary>
        /// <value>
        /// The name of the color.
        /// </value>
        public string ColorName { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [color lines].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [color lines]; otherwise, <c>false</c>.
        /// </value>
        public bool ColorLines { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [color surfaces].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [color surfaces]; otherwise, <c>false</c>.
        /// </value>
        public bool ColorSurfaces { get; set; }
        public bool Halftone { get; set; }
        /// <summary>
        /// Gets or sets the surface transparency percent.
        /// </summary>
        /// <value>
        /// The surface transparency percent.
        /// </value>
        public int SurfaceTransparencyPercent { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is checked.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is checked; otherwise, <c>false</c>.
        /// </value>
        public bool IsChecked { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        internal bool IsVisible { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceColorSetting"/> class.
        /// </summary>
        public ServiceColorSetting() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceColorSetting"/> class.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        public ServiceColorSetting(string serviceName)
        {
            // IsVisible stays false with this constructor.
            this.ServiceName = serviceName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceColorSetting"/> class.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <param name="isVisible">if set to <c>true</c> [is visible].</param>
        public ServiceColorSetting(string serviceName, bool isVisible)
        {
            this.IsVisible = isVisible;
            this.ServiceName = serviceName;
        }

        /// <summary>
        /// Equals Function
        /// </summary>
        /// <param name="obj">The Object</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Anything that is not a ServiceColorSetting, null included, compares as unequal.
            if (!(obj is ServiceColorSetting serviceColorSetting))
            {
                return false;
            }
            // Matching uses ServiceName alone and ignores case, so two settings for one service
            // are equal even when their colors differ. A null ServiceName on either side throws.
            return this.ServiceName.ToLower() == serviceColorSetting.ServiceName.ToLower();
        }

        /// <summary>
        /// GetHashCode Function
        /// </summary>
        /// <returns>A hash code matching the ServiceName comparison used by Equals.</returns>
        public override int GetHashCode()
        {
            return this.ServiceName?.ToLower().GetHashCode() ?? 0;
        }
    }
}

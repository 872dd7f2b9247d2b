using System.ComponentModel;

namespace FieldPoints
{
    /// <summary>
    /// Categories list display order.
    /// </summary>
    public enum ConversionType
    {
		/// <summary>
		/// None.
		/// </summary>
		[Description("None")]
		None = 0,
		
        /// <summary>
        /// BIMPro.
        /// </summary>
        [Description("BIMPro")]
        BIMPro = 1,

        /// <summary>
        /// APL.
        /// </summary>
        [Description("APL")]
        APL = 2
    }
}

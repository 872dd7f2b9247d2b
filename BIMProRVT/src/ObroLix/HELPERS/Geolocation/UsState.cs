using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace ObroLix.HELPERS.Geolocation
{
    /// <summary>
    /// US state.
    /// </summary>
    internal enum UsState
    {
        /// <summary>
        /// Alabama.
        /// </summary>
        [Description("Alabama")]
        AL,

        /// <summary>
        /// Alaska.
        /// </summary>
        [Description("Alaska")]
        AK,

        /// <summary>
        /// Arizona.
        /// </summary>
        [Description("Arizona")]
        AZ,

        /// <summary>
        /// Arkansas.
        /// </summary>
        [Description("Arkansas")]
        AR,

        /// <summary>
        /// California.
        /// </summary>
        [Description("California")]
        CA,

        /// <summary>
        /// Colorado.
        /// </summary>
        [Description("Colorado")]
        CO,

        /// <summary>
        /// Conneticut.
        /// </summary>
        [Description("Conneticut")]
        CT,

        /// <summary>
        /// Delaware.
        /// </summary>
        [Description("Delaware")]
        DE,

        /// <summary>
        /// Florida.
        /// </summary>
        [Description("Florida")]
        FL,

        /// <summary>
        /// Georgia
        /// </summary>
        [Description("Georgia")]
        GA,

        /// <summary>
        /// Hawaii.
        /// </summary>
        [Description("Hawaii")]
        HI,

        /// <summary>
        /// Idaho.
        /// </summary>
        [Description("Idaho")]
        ID,

        /// <summary>
        /// Illinois.
        /// </summary>
        [Description("Illinois")]
        IL,

        /// <summary>
        /// Indiana.
        /// </summary>
        [Description("Indiana")]
        IN,

        /// <summary>
        /// Iowa.
        /// </summary>
        [Description("Iowa")]
        IA,

        /// <summary>
        /// Kansas.
        /// </summary>
        [Description("Kansas")]
        KS,

        /// <summary>
        /// Kentucky.
        /// </summary>
        [Description("Kentucky")]
        KY,

        /// <summary>
        /// Louisiana.
        /// </summary>
        [Description("Louisiana")]
        LA,

        /// <summary>
        /// Maine.
        /// </summary>
        [Description("Maine")]
        ME,

        /// <summary>
        /// Maryland.
        /// </summary>
        [Description("Maryland")]
        MD,

        /// <summary>
        /// Massachusetts.
        /// </summary>
        [Description("Massachusetts")]
        MA,

        /// <summary>
        /// Michigan.
        /// </summary>
        [Description("Michigan")]
        MI,

        /// <summary>
        /// Minnesota.
        /// </summary>
        [Description("Minnesota")]
        MN,

        /// <summary>
        /// Mississippi.
        /// </summary>
        [Description("Mississippi")]
        MS,

        /// <summary>
        /// Missouri.
        /// </summary>
        [Description("Missouri")]
        MO,

        /// <summary>
        /// Montana.
        /// </summary>
        [Description("Montana")]
        MT,

        /// <summary>
        /// Nebraska.
        /// </summary>
        [Description("Nebraska")]
        NE,

        /// <summary>
        /// Nevada.
        /// </summary>
        [Description("Nevada")]
        NV,

        /// <summary>
        /// New Hampshire.
        /// </summary>
        [Description("New Hampshire")]
        NH,

        /// <summary>
        /// New Jersey.
        /// </summary>
        [Description("New Jersey")]
        NJ,

        /// <summary>
        /// New Mexico
        /// </summary>
        [Description("New Mexico")]
        NM,

        /// <summary>
        /// New York.
        /// </summary>
        [Description("New York")]
        NY,

        /// <summary>
        /// North Carolina.
        /// </summary>
        [Description("North Carolina")]
        NC,

        /// <summary>
        /// North Dakota.
        /// </summary>
        [Description("North Dakota")]
        ND,

        /// <summary>
        /// Ohio.
        /// </summary>
        [Description("Ohio")]
        OH,

        /// <summary>
        /// Oklahoma.
        /// </summary>
        [Description("Oklahoma")]
        OK,

        /// <summary>
        /// Oregon.
        /// </summary>
        [Description("Oregon")]
        OR,

        /// <summary>
        /// Pennsylvania.
        /// </summary>
        [Description("Pennsylvania")]
        PA,

        /// <summary>
        /// Rhode Island.
        /// </summary>
        [Description("Rhode Island")]
        RI,

        /// <summary>
        /// South Carolina.
        /// </summary>
        [Description("South Carolina")]
        SC,

        /// <summary>
        /// South Dakota.
        /// </summary>
        [Description("South Dakota")]
        SD,

        /// <summary>
        /// Tennessee.
        /// </summary>
        [Description("Tennessee")]
        TN,

        /// <summary>
        /// Texas.
        /// </summary>
        [Description("Texas")]
        TX,

        /// <summary>
        /// Utah.
        /// </summary>
        [Description("Utah")]
        UT,

        /// <summary>
        /// Vermont.
        /// </summary>
        [Description("Vermont")]
        VT,

        /// <summary>
        /// Virginia.
        /// </summary>
        [Description("Virginia")]
        VA,

        /// <summary>
        /// Washington.
        /// </summary>
        [Description("Washington")]
        WA,

        /// <summary>
        /// West Virginia.
        /// </summary>
        [Description("West Virginia")]
        WV,

        /// <summary>
        /// Wisconsin.
        /// </summary>
        [Description("Wisconsin")]
        WI,

        /// <summary>
        /// Wyoming.
        /// </summary>
        [Description("Wyoming")]
        WY,

        /// <summary>
        /// District of Columbia (DC).
        /// </summary>
        [Description("District of Columbia")]
        DC,

        /// <summary>
        /// Puerto Rico (PR).
        /// </summary>
        [Description("Puerto Rico")]
        PR,

        /// <summary>
        /// Guam.
        /// </summary>
        [Description("Guam")]
        GM,

        /// <summary>
        /// US Virgin Islands (VI).
        /// </summary>
        [Description("US Virgin Islands")]
        VI
    }
}

/*
 * Defines the ribbon entry for the Data Mapper setup command as a subclass of RunDataMapper. It
 * turns on the inherited HasUI flag and supplies a tooltip and a split-button definition for the
 * "Data Tools" group.
 */
using Autodesk.Revit.Attributes;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using BP.Commands.DataTools;

namespace JALLEVIO.Commands.DataTools
{
    /// <summary>
    /// With TransactionMode.Manual, Revit opens no transaction for this command, so any model
    /// change must start and commit its own.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunDataMapper_Setup : RunDataMapper
    {
        internal override bool HasUI => true;


        /// <summary>
        /// This is public and static, so it can be read without an instance; Button below uses it
        /// as its tooltip.
        /// </summary>
        public static string ToolTipDes => "The Data Mapper command efficiently manages and manipulates parameter data within your BIM model. " +
                    "This powerful tool enables you to copy parameter data from one parameter to another and concatenate " +
                    "multiple data parameters into a single parameter. With the built-in \"Select All Like\" functionality, " +
                    "you can create rules to find and select elements that meet specific criteria, making data management more streamlined and effective." +
                    "\n\nHow to Use:\n" +
                    "1.   Activate the \"Data Mapper\" command.\n" +
                    "2.   Use the \"Select All Like\" feature to create rules and select elements based on specific criteria. \n" +
                    "3.   Specify the source parameter(s) and the target parameter for data copying or concatenation  \n" +
                    "Combining Data Mapper with Select All Like takes your BIM model data management to new levels, " +
                    "providing unparalleled control and efficiency.";



        /// <summary>
        /// Because the property is expression-bodied, each read builds a new button object rather
        /// than returning a cached one.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaSplitButton
        {
            ButtonName = "Data Mapper\nSetup",
            ButtonID = Name,
            GroupName = "Data Tools",
            SplitName = "Data\nMapper",
            Order = 2.1,


            SmallIcon = EmbeddedResource.MapSettings_16.IntPtr,
            LargeIcon = EmbeddedResource.MapSettings_32.IntPtr,

            LargeDarkIcon = EmbeddedResource.MapSettings_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.MapSettings_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
        };
    }
}

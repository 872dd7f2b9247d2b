/*
 * Adds a ribbon command that selects every model element matching criteria the user defines in a
 * rule. All the work is delegated to the SelectAllLike class from the SelectAllLike_Revit
 * namespace. The command needs no network, job or package.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using SelectAllLike_Revit;

namespace BP.Commands.DataTools;

[Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class RunSelectAllLike : IBIMProCommand
{
    internal static string ToolTipDes = "The Select All Like command lets you quickly select all model elements that match specific criteria. " +
                                            "This command lets you create a rule with specific properties and select all elements that meet those criteria. " +
                                            "It is helpful for efficiently managing and modifying groups of similar MEP elements, such as Pipes, Conduits, and Ducts." +
                                            "\n\nHow to Use:" +
                                            "\n1.   Activate the \"Select All Like\" command." +
                                            "\n2.   Create a rule by specifying the properties that the elements should match." +
                                            "\n3.   The tool will automatically select all elements in the model that meet the defined criteria.";

    internal override bool RequireNetwork => false;
    internal override bool RequireJob => false;
    internal override bool RequirePackage => false;

    /// <summary>
    /// The "\n" in the name splits the button label over two lines, and Order 0 sets its position
    /// in the Data Tools group.
    /// </summary>
    internal override BradeLiaButton Button => new BradeLiaButton()
    {
        ButtonName = "Select All\nLike",
        ButtonID = Name,
        GroupName = "Data Tools",
        Order = 0,
        SmallIcon = EmbeddedResource.SelectAll_16.IntPtr,
        LargeIcon = EmbeddedResource.SelectAll_32.IntPtr,
        LargeDarkIcon = EmbeddedResource.SelectAll_32_Dark.IntPtr,
        SmallDarkIcon = EmbeddedResource.SelectAll_16_Dark.IntPtr,
        ToolTip = ToolTipDes,
        VisibilityPredicate = () => RibbonBuilder.VisibilityDefault.Invoke()
    };

    /// <summary>
    /// The command passes itself to SelectAllLike, so it can use this command's context, and
    /// returns its Result unchanged.
    /// </summary>
    private protected override Result RunMethod()
    {
        var selectAllLikeRevit = new SelectAllLike_Revit.SelectAllLike(this);
        return selectAllLikeRevit.RunMethod();
    }
}

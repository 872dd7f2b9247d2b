/*
 * Builds exactly one dimensionable reference for a fabrication tap. For Tap and AngledTap forms it
 * looks for a line in the tap's geometry ending at the first primary connector. For other forms,
 * or when that fails, it picks a connector whose fabrication connector info is not valid and tries
 * a line, then a point, at its origin. Size is set from whichever connector was used, and the
 * reference is added even if no geometry was found.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Common.Enumerations;


namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    internal class DimensionableBPE_FabPart_Tap_4_4_2_2 : IDimensionableBIMProElement_4_4_2_2
    {
        #region Public Methods
        
        public override List<DimensionableReference_4_4_2_2> GetDimensionReferences()
        {
            var dimensionableReferences = new List<DimensionableReference_4_4_2_2>();
            DimensionableReference_4_4_2_2 dimensionableReference = null;
            Autodesk.Revit.DB.Connector connector = null;
            // The form type decides whether the primary-connector path is tried at all.
            switch (BIMProElement.FormType)
            {
                case FormType.AngledTap:
                case FormType.Tap:
                {
                    // This uses the first primary connector. If there is none, the path below is
                    // used instead.
                    connector = SortedConnectors.FirstOrDefault(p => p.GetMEPConnectorInfo()?.IsPrimary == true);
                    // The line lookup is skipped when no primary connector exists, which leaves
                    // line null so the fallback runs.
                    var line = connector == null ? null : GeometryUtils_4_4_2_2.GetLineByEndCoord(Tap, connector.Origin, false);
                    if (line != null)
                    {
                        dimensionableReference = new DimensionableReference_4_4_2_2
                        {
                            DimensionableBPE_Builder = nameof(DimensionableBPE_FabPart_Tap_4_4_2_2)
                        };
                        // Either end of the line may sit on the connector; the same line reference
                        // is stored in both cases.
                        if (line.GetEndPoint(0).IsAlmostEqualTo(connector.Origin))
                        {
                            dimensionableReference.Reference = line.Reference.ConvertToLongReference(Tap);
                        }
                        else if (line.GetEndPoint(1).IsAlmostEqualTo(connector.Origin))
                        {
                            dimensionableReference.Reference = line.Reference.ConvertToLongReference(Tap);
                        }

                        dimensionableReference.Coord = connector.Origin;
                        dimensionableReference.Shape = connector.Shape;
                        dimensionableReference.GeometryObject = line;
                    }

                    break;
                }
            }
            // Reached for every other form type, and for taps whose primary connector or line was
            // not found.
            if (dimensionableReference == null)
            {
                dimensionableReference = new DimensionableReference_4_4_2_2
                {
                    DimensionableBPE_Builder = nameof(DimensionableBPE_FabPart_Tap_4_4_2_2)
                };
                // Takes the last connector whose fabrication info is not valid, or else the first
                // connector; First() throws when there are no connectors.
                connector = SortedConnectors.Where(x => !x.GetFabricationConnectorInfo().IsValid()).LastOrDefault() ?? SortedConnectors.First();
                var line = GeometryUtils_4_4_2_2.GetLineByEndCoord(Tap, connector.Origin, false);
                if (line != null)
                {
                    dimensionableReference.Reference = line.Reference.ConvertToLongReference(Tap);
                    dimensionableReference.Coord = connector.Origin;
                    dimensionableReference.Shape = connector.Shape;
                    dimensionableReference.GeometryObject = line;
                }
                else
                {
                    // Point fallback when no line ends at the connector; if this also fails, only
                    // the builder name is set.
                    var point = GeometryUtils_4_4_2_2.GetPointByCoord(Tap, connector.Origin);

                    if (point != null)
                    {
                        dimensionableReference.Reference = point.Reference.ConvertToLongReference(Tap);
                        dimensionableReference.Coord = connector.Origin;
                        dimensionableReference.Shape = connector.Shape;
                        dimensionableReference.GeometryObject = point;
                    }
                }
            }
            
            // connector is non-null here, because both paths that leave a reference assign one.
            SetReferenceWidthHeightOrDiameterByShape(dimensionableReference,connector);
            dimensionableReferences.Add(dimensionableReference);
            
            return dimensionableReferences;
        }

        #endregion

        #region Public Properties

        //Revit Family Instances
        public FabricationPart Tap { get; set;}
        #endregion

        #region Constructors

        public DimensionableBPE_FabPart_Tap_4_4_2_2(BIMProElement_Revit bpElement) : base(bpElement)
        {
            // Tap is null when the element is not a FabricationPart.
            Tap = BIMProElement.Element as FabricationPart;
        }

        #endregion
    }//End Class DimensionableBPE_FabPart_Tap_4_4_2_2


}

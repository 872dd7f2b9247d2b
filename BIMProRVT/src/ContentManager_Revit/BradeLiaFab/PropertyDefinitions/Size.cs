/*
 * Builds a size label from all of an element's connectors, reading each one's dimensions in
 * fractional inches. Round ends give the diameter, and rectangular and oval ends give width and
 * height sorted largest first. Ends with any zero dimension are dropped. Duct ends join their
 * dimensions with "x" and join the ends with "-", while other elements do the reverse. Repeated
 * sizes stay in the label only when the element has exactly three open ends that are not all
 * equal.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Common.Enumerations;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using static BradeLia.Revit.PropertyData.PropDefs;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
	public class Size : BradeLiaFab_PropertyDefinition<string>
	{
		public Size( ) : base ( new PropertyKey ( Size.Type , "Size" , new List<string>() )) { }
		public const string Type = "BradeLiaFabProperty_Size";
		public override string ReadPropertyValue( Element source , Element prop = null )
		{
            var returnValue = string.Empty;

            var connectors = Connectors.GetConnectorsSortedById(source);
            if (connectors == null)
                return string.Empty;
            // Exactly three non-curve connectors marks the open-ends case that keeps duplicate
            // sizes; two or four ends do not.
            var hasOpenEnds = connectors.Where(x => x.ConnectorType != ConnectorType.Curve).Count() == 3;
            var sizes = new List<string>();
            var isDuct = BradeLia.Revit.PropertyData.PropDefs.BradeLiaFabDefaults.MEPType.GetProperty(source)?.Value.ToString().GetEnum<MepType>() == MepType.Duct;
            foreach (var connector in connectors)
                {
                    var connectorSizes = new List<double>();
                    // For a curve connector, the size comes from the first connected connector
                    // owned by a fabrication part, duct, pipe, conduit or cable tray. If none is
                    // found, the curve connector itself is used.
                    var pipeProvider = connector.ConnectorType != ConnectorType.Curve
                        ? connector
                        : connector.AllRefs.OfType<Connector>().FirstOrDefault(p => p.Owner is FabricationPart || p.Owner is Autodesk.Revit.DB.Mechanical.Duct ||
                                                                           p.Owner is Pipe || p.Owner is Autodesk.Revit.DB.Electrical.Conduit || p.Owner is Autodesk.Revit.DB.Electrical.CableTray);
                    if (pipeProvider == null)
                        pipeProvider = connector;
                    var(width, height, diameter) = pipeProvider.GetConnectorSizes();
                    if (pipeProvider.Shape == ConnectorProfileType.Round)
                    {
                        connectorSizes.Add(diameter[LengthUnits.FractionalInches]);
                    }
                    else if( pipeProvider.Shape == ConnectorProfileType.Rectangular || pipeProvider.Shape == ConnectorProfileType.Oval)
                    {
                        connectorSizes.Add(width[LengthUnits.FractionalInches]);
                        connectorSizes.Add(height[LengthUnits.FractionalInches]);
                    }
                    if ( ! connectorSizes.Any( x => x.IsAlmostEqualTo( 0 ) ) )
                    {
                        connectorSizes = connectorSizes.OrderByDescending(x=> x).ToList() ;
                        // For example, a rectangular duct end of 8 by 12 sorts to 12, 8 and
                        // becomes their display values joined by "x". Non-duct dimensions are
                        // joined by "-" instead.
                        var size = isDuct ? string.Join("x", connectorSizes.Select(x => new BradeLia.Maths.Units.Length(x , LengthUnits.FractionalInches).DisplayValue)):
                            string.Join("-", connectorSizes.Select(x => new BradeLia.Maths.Units.Length(x, LengthUnits.FractionalInches).DisplayValue)) ;                        
                        if(hasOpenEnds)
                        {
                            sizes.Add(size);
                        }
                        else if (! sizes.Contains(size))
                            sizes.Add( size );
                    }  
                }
                // Three equal open ends, such as 4, 4 and 4, collapse to a single entry, while 4,
                // 4 and 2 stay as three entries.
                if( hasOpenEnds && sizes.Distinct().Count() == 1)
                {
                    sizes = new List<string> { sizes.FirstOrDefault() };
                }
               
                if (sizes.Count > 0)
                {
                    returnValue = isDuct ? string.Join("-", sizes) : string.Join("x", sizes);
                }

            return returnValue;
        }
	}
}

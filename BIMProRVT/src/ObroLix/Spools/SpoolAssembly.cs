/*
 * Wraps one Revit assembly together with the BIMProElement_Revit items spooled into it, and
 * computes its bounding box and center once, in the constructor. The box is merged from the
 * elements' own bounds when every element has one; otherwise it is taken from the assembly's
 * elements.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using System.Windows;
using BradeLia.Logging;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.Extensions;
using System.Reflection;
using System.Linq;

using Newtonsoft;
using Newtonsoft.Json;
using System.Data.Common;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Parameters;
using BradeLia.Common.Enumerations;

namespace ObroLix.Spools
{
    internal class SpoolAssembly
    {
        private List<BIMProElement_Revit> _spoolElements;
        private AssemblyInstance _assembly;
        internal List<BIMProElement_Revit> SpoolElements { get => _spoolElements; set => _spoolElements = value; }
        public List<int> SpoolElementIds
        {
            get
            {
                // A null or empty SpoolElements gives a new empty list.
                if (SpoolElements == null || SpoolElements.Count == 0)
                {
                    return new List<int>();
                }
                return SpoolElements.Select(p => p.Element.Id.GetValue_Integer()).ToList();
            }
        }
        internal AssemblyInstance Assembly { get => _assembly; }
        public int AssemblyId
        {
            get
            {
                if (Assembly == null)
                {
                    // With no assembly this returns the integer of the invalid id, -1, instead of
                    // throwing.
                    return ElementId.InvalidElementId.GetValue_Integer();
                }
                return Assembly.Id.GetValue_Integer();
            }
        }
        internal BoundingBoxXYZ Bounds { get; private set; }
        internal XYZ Center { get; private set; }
        public SpoolAssembly(List<BIMProElement_Revit> valteZoElements, AssemblyInstance assembly)
        {
            _spoolElements = valteZoElements;
            _assembly = assembly;
            // One element without bounds is enough to switch to the assembly-based box. An empty
            // element list passes All and goes to the merge.
            if (valteZoElements.All(valteZoElt => valteZoElt.Bounds != null))
            {
                Bounds = GeometryUtils_4_4_2_2.MergeBBoxes(valteZoElements.Where(x => x?.Bounds != null).Select(valteZoElt => valteZoElt.Bounds));
            }
            else
            {
                Bounds = GeometryUtils_4_4_2_2.GetAssemblyElementsBBox(Assembly);
            }
            Center = GeometryUtils_4_4_2_2.GetBBoxCenter(Bounds);
        }
        public string SerializeToJSON()
        {
            // Newtonsoft writes public properties by default, so the JSON holds SpoolElementIds
            // and AssemblyId, for example {"SpoolElementIds":[101,102],"AssemblyId":-1}. Internal
            // members such as Bounds and Center are left out.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}

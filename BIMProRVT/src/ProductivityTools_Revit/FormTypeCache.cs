/*
 * Keeps a static, lazily created map from integer element id to FormType. GetFormType fills the
 * map on each miss. ElementIsStraight only reads the map and never adds to it. Entries are never
 * removed.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using BradeLia.Revit.Extensions;


namespace ProductivityTools_Revit
{
    internal static class FormTypeCache
    {
        #region Global Vars
        private static Dictionary<int, FormType> _cache;
        #endregion

        #region Public Methods
        public static FormType GetFormType(Element element)
        {
            if(_cache == null)
            {
                _cache = new Dictionary<int, FormType>();
            }
            // The id is recomputed on each lookup. A hit returns the stored FormType without
            // querying the element again.
            if (_cache.ContainsKey(element.Id.GetValue_Integer()))
            {
                return _cache[element.Id.GetValue_Integer()];
            }
            var formType = BradeLia.Revit.ElementData.Element_RevitExtensions.GetFormType(element);
            _cache[element.Id.GetValue_Integer()] = formType;
            return formType;
        }

        public static bool ElementIsStraight(Element element)
        {
            if (_cache == null)
            {
                _cache = new Dictionary<int, FormType>();
            }

            if (_cache.ContainsKey(element.Id.GetValue_Integer()))
            {
                return Elements.FormTypes.IsStraight(_cache[element.Id.GetValue_Integer()]);
            }
            else
            {
                // Because && binds tighter than ||, IsAStraight is checked only for fabrication
                // parts. Pipes, ducts, conduits and cable trays count as straight by type alone.
                if (element is Pipe || element is Duct || element is Conduit || element is CableTray
                    || element is FabricationPart part && part.IsAStraight())
                {
                    return true;
                }

                return false;
            }
        }
        #endregion
    }
}

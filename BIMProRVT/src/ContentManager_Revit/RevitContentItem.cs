using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;
using ContentManager;
using ContentManager.UI.ViewModels;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;

namespace ContentManager_Revit
{
    /// <summary>
    /// One family of the model as a content item. Its flags, name and FabPro id are the family's
    /// type parameters (m_ignore_content, m_bom, m_cut, m_joint, m_content_name, m_fabpro_id).
    /// </summary>
    internal class RevitContentItem : IContentItem, IContentKey
    {
        /// <summary>
        /// One element of each type of the family: values are read from the first, and edits are
        /// written through each, so every type of the family gets them.
        /// </summary>
        internal List<Element> TypeElements { get; }

        internal RevitContentItem(string familyName, List<Element> typeElements)
        {
            TypeElements = typeElements;
            Element element = typeElements.First();

            ContentKey = familyName;
            // The family name stands until a content name is given.
            string contentName = PropDefs.BIMPro.m_content_name.GetProperty(element)?.DisplayValue;
            ContentName = string.IsNullOrEmpty(contentName) ? familyName : contentName;
            Category = element.Category?.Name;
            ID = PropDefs.BradeLiaFabDefaults.CID.GetProperty(element)?.DisplayValue;
            Manufacturer = PropDefs.BradeLiaFabDefaults.Manufacturer.GetProperty(element)?.DisplayValue;
            FabProId = PropDefs.BIMPro.m_fabpro_id.GetProperty(element)?.DisplayValue;
            Ignore = isSet(PropDefs.BIMPro.m_ignore_content, element);
            BOM = isSet(PropDefs.BIMPro.m_bom, element);
            Cut = isSet(PropDefs.BIMPro.m_cut, element);
            Joint = isSet(PropDefs.BIMPro.m_joint, element);
        }

        public ImageSource Image { get; }
        public string Category { get; }
        public string ID { get; }
        public string Manufacturer { get; }
        public string FabProId { get; }
        public bool Ignore { get; }
        public bool Cut { get; }
        public bool BOM { get; }
        public bool Joint { get; }
        public string ContentKey { get; }
        public string ContentName { get; }

        /// <summary>
        /// Writes the fields edited in the grid row onto the family's types; the parameter set
        /// chosen is kept in the settings, not in the model. Needs an open transaction.
        /// </summary>
        internal void UpdateEdits(ContentItem_VM view)
        {
            foreach (Element element in TypeElements)
            {
                if (view.Ignore_Edited) PropDefs.BIMPro.m_ignore_content.GetProperty(element).WriteValue(view.Ignore ? 1 : 0);
                if (view.BOM_Edited) PropDefs.BIMPro.m_bom.GetProperty(element).WriteValue(view.BOM ? 1 : 0);
                if (view.Cut_Edited) PropDefs.BIMPro.m_cut.GetProperty(element).WriteValue(view.Cut ? 1 : 0);
                if (view.Joint_Edited) PropDefs.BIMPro.m_joint.GetProperty(element).WriteValue(view.Joint ? 1 : 0);
                if (view.FabProId_Edited) PropDefs.BIMPro.m_fabpro_id.GetProperty(element).WriteValue(view.FabProId);
                if (view.ContentName_Edited) PropDefs.BIMPro.m_content_name.GetProperty(element).WriteValue(view.ContentName);
            }
        }

        /// <summary>
        /// Flags are integer parameters; only 1 counts as set.
        /// </summary>
        private static bool isSet(SharedParameterDefinition flag, Element element) => (flag.GetProperty(element)?.Value as int?) == 1;
    }
}

/*
 * Defines a property definition that builds or reads the FabProObject for a Revit element and
 * returns one of its properties, chosen by PropertyName, through reflection. A factory is cached
 * per document and reused while elements come from that document. Display and table column names
 * are made lazily by splitting PropertyName at capital letters. A builder returns the shared
 * grouping of these definitions for any element.
 */
using Elements;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyDefinitionBuilders;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewFrames_Revit.Sheets;
using ObroLix.HELPERS.Creation;
using Creation;

namespace FabProObjectProperties_Revit.PropertyDefinitions
{
	public class FabProObject_PropDefintion<TValue> : ElementFunction_PropDefiniton<BradeLia.Controllers.FabProObject, TValue>, IFabProObject_FunctionDefintion<TValue>, IFabProObject_FunctionDefintion
	{
		public override BradeLia.Controllers.FabProObject RetrieveProperty(Autodesk.Revit.DB.Element source)
		{
			if (source == null)
				return null;

			// The element is wrapped in a one-item list for the sequence-based factory calls, and
			// pool entries that are not BIMProElement are dropped.
			List<Autodesk.Revit.DB.Element> elementList = new List<Autodesk.Revit.DB.Element> { source };
			var FPO_Factory = GetFabProObjectFactory(source);

			var elements = elementList.Select(x => FPO_Factory.ElementPool[x] as BIMProElement).Where(x => x != null).ToList();
			elements.OfType<BIMProElement_Revit>().SetDimensionableReferences(FPO_Factory.ElementPool as ObroLix.HELPERS.Creation.BIMProElementPool, false, true);
			var fpos = FPO_Factory.ReadOrCreateFabProObjects<ObroLix.ProjectManagement.FabProObject_Revit>(elements);

			// Caution! You must return only one at a time for any tag_note_text_prop extentions that use this to work!!!
			return fpos.FirstOrDefault(x => x.IsFakeJoint == false);
		}
		public override TValue ReadPropertyValue(Autodesk.Revit.DB.Element source, BradeLia.Controllers.FabProObject prop)
		{
			if (prop == null)
				return default;

			// Looks up PropertyName on FabProObject by reflection on each call. A missing
			// property, a null value or a value of another type gives default; for example, a
			// boxed double read as TValue int gives 0.
			var value = typeof(BradeLia.Controllers.FabProObject).GetProperty(this.PropertyName)?.GetValue(prop);
			TValue ReturnValue;
			if (value != null && value is TValue v1)
				ReturnValue = v1;
			else
				return default;

			return ReturnValue;
		}
		public string Type { get; }

		internal FabProObject_PropDefintion(PropertyKey key) : base(key)
		{
			_displayPropertyName = new Lazy<string>(() => GetDisplayPropertyName());
			_revitItemsTableColumnName = new Lazy<string>(() => GetRevitItemsTableColumn());
			Type = "FabProObject_Function_" + key.Name;
		}
		public static implicit operator FabProObject_PropDefintion<TValue>(string fabProPropertyName)
        {
			// A string converts to a definition whose key gets the name with the
			// FabProObject_Function_ prefix, the name as given and an empty list.
			return new FabProObject_PropDefintion<TValue>(new PropertyKey("FabProObject_Function_" + fabProPropertyName, fabProPropertyName, new List<string>()));
        }
		/// <summary>
		/// The factory and its document are shared by all calls on this instance.
		/// </summary>
		private ObroLix.ProjectManagement.FabProObjectFactory _fpoFactory { get; set; }
		private Autodesk.Revit.DB.Document _fpoDocument;
        /// <summary>
        /// The factory is built from the element's document and settings, then reused for later
        /// elements of the same document and rebuilt when an element comes from another document.
        /// </summary>
        private ObroLix.ProjectManagement.FabProObjectFactory GetFabProObjectFactory(Autodesk.Revit.DB.Element source)
		{
            // The null check comes first, so the document is compared only once a factory and its
            // document have been set.
            if (_fpoFactory == null || !_fpoDocument.Equals(source.Document))
			{
				_fpoDocument = source.Document;
				var spoolSettings = SpoolSheetSettings.GetFromModelOrUser(source.Document);
				var settings = getFabProObjectSettings(spoolSettings);
				_fpoFactory = new ObroLix.ProjectManagement.FabProObjectFactory(source.Document, settings) ;	
			}
			return _fpoFactory;
		}
		private FabProObjectSettings getFabProObjectSettings(SpoolSheetSettings spoolSheetSettings)
        {
            // UseCalculatedValues is always on; only the four treatment flags come from the spool
            // sheet settings.
            return new Creation.FabProObjectSettings()
            {
                UseCalculatedValues = true,
                TreatNonBoughtOutCapsAsCuts = spoolSheetSettings.TreatNonBoughtOutCapsAsCuts,
                TreatNonBoughtOutNipplesAsCuts = spoolSheetSettings.TreatNonBoughtOutNipplesAsCuts,
                TreatNonBoughtOutOLetsAsCuts = spoolSheetSettings.TreatNonBoughtOutOLetsAsCuts,
                UseInterpretedEndPreps = spoolSheetSettings.UseInterpretedEndPreps,
            };
        }
        private Lazy<string> _displayPropertyName { get; }
        public string DisplayPropertyName => _displayPropertyName.Value;
		private string GetDisplayPropertyName()
		{
			// Splits before each capital letter except the first character, so "PipeLength"
			// becomes "Pipe Length".
			string[] displayName = System.Text.RegularExpressions.Regex.Split(PropertyName, @"(?<!^)(?=[A-Z])");
			return string.Join(" ", displayName);
		}

		private protected virtual string revitItemsTableColumnName { get; }
		private Lazy<string> _revitItemsTableColumnName { get; }
		public string RevitItemsTableColumnName => _revitItemsTableColumnName.Value;
		private string GetRevitItemsTableColumn()
		{
			// A derived class can supply the column name; otherwise "PipeLength" becomes
			// "pipe_length". Because it is lazy, the result is fixed at first read.
			if (string.IsNullOrEmpty(revitItemsTableColumnName))
			{
				string[] displayName = System.Text.RegularExpressions.Regex.Split(PropertyName, @"(?<!^)(?=[A-Z])");
				return string.Join("_", displayName).ToLower();
			}
			return revitItemsTableColumnName;
		}


	}


	public class DefsBuilder_FabProObject : PropDefsBuilder<IFabProObject_FunctionDefintion>
	{
        public override List<IFabProObject_FunctionDefintion> BuildDefintions(Autodesk.Revit.DB.Element element)
        {
            // The element is ignored, and ToList gives a new list holding the same shared
            // definitions on each call.
            return BradeLia.Revit.PropertyData.PropDefs.Groupings.FabProObject_PropDefintions.ToList();
        }
    }
}

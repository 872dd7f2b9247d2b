/*
 * Builds the Revit form type mapper model from a list of elements, with one row per distinct
 * fabrication part or family type. Fabrication parts are keyed by item custom ID and family name,
 * and family instances by category, family and type name. Other element kinds are skipped. A new
 * key takes its row from the saved settings when a matching entry exists. Otherwise the row gets a
 * form type group computed from the element, or 0 when the computed form type has no group. After
 * the loop, the distinct calculated groups of each list become its filter options. Both
 * collections raise a named notification when they change.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using ObroLix.HELPERS;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.ElementDistillation;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using FormTypes = Elements.FormTypes;

/// <summary> Data models for the BIMPro UI & commands </summary>
namespace ObroLix.DrawingAndProductivity.DataModel
{
	/// <summary> Data model for the Form Type Mapper UI & commands </summary>
	public class FormTypeMapperDataModel_Revit : FormTypeMapperDataModel
	{
		#region Sources
		public override ObservableCollection<FabPartView> FabParts
		{
			// The getter gives Get a factory that attaches FabParts_CollectionChanged, so each add
			// or remove raises a notification.
			get { return this.Get(() => InitializeCollection<FabPartView>(new NotifyCollectionChangedEventHandler(FabParts_CollectionChanged))); }
			set { this.SetNotify(value); }
		}

		private void FabParts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			NotifyPropertyChanged("FabParts_CollectionChanged");
		}

		public override ObservableCollection<FamilyView> Families
		{
			// Built the same way as FabParts, but with Families_CollectionChanged attached.
			get { return this.Get(() => InitializeCollection<FamilyView>(new NotifyCollectionChangedEventHandler(Families_CollectionChanged))); }
			set { this.SetNotify(value); }
		}

		private void Families_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			NotifyPropertyChanged("Families_CollectionChanged");
		}
		#endregion

		public FormTypeMapperDataModel_Revit(List<Element> elements, SettingsXML<FormTypeMapperSettings> settings) :
			base(settings)
		{
			// The list must hold at least one element; the first element's document is used to
			// look up type elements for all of them.
			Document doc = elements.FirstOrDefault().Document;

			foreach (Element e in elements)
			{
				if (e is FabricationPart)
				{
					FabricationPart fp = e as FabricationPart;

					String _itemCustomID = fp.ItemCustomId.ToString();
					// The family name comes from the element's type; it is null when that lookup
					// gives no ElementType, and null then takes part in matching like any other
					// value.
					String _familyName = (doc.GetElement(e.GetTypeId()) as ElementType)?.FamilyName;

					// Only the first element with a given ItemCustomID and FamilyName pair adds a
					// row; later elements with the same pair are skipped.
					if (!FabParts.Any(x => x.ItemCustomID == _itemCustomID && x.FamilyName == _familyName))
					{
						// A saved entry with the same pair takes priority over a freshly computed
						// form type.
						FabPartView newView = settings.XMLSettings.FabParts.FirstOrDefault(x => x.ItemCustomID == _itemCustomID && x.FamilyName == _familyName);
						if (newView == null)
						{
							FormType fm = e.GetFormType(RevitElementType.FabricationPart);
							// Example: when GetFormType returns a form type that is not a key of
							// FormTypeGroupByFormType, CalculatedFormType falls back to 0.
							newView = new FabPartView()
							{
								ItemCustomID = _itemCustomID,
								FamilyName = _familyName,
								CalculatedFormType = FormTypes.FormTypeGroupByFormType.ContainsKey(fm) ?
									FormTypes.FormTypeGroupByFormType[fm] : 0
							};

							FabParts.Add(newView);
						}
						else
						{
							FabParts.Add(newView.CloneFabPartView());
						}

					}
				}
				else if (e is FamilyInstance)
				{
					FamilyInstance fi = e as FamilyInstance;

					String _category = fi.Category.Name;
					String _familyName = fi.Symbol.FamilyName;
					String _type = fi.Symbol.Name;

					// The row key is the category name, family name and type name, read directly
					// from the instance and its symbol.
					if (!Families.Any(x => x.Category == _category && x.FamilyName == _familyName && x.Type == _type))
					{
						FamilyView newView = settings.XMLSettings.Families.FirstOrDefault(x => x.Category == _category && x.FamilyName == _familyName && x.Type == _type);
						if (newView == null)
						{
							// Unlike fabrication parts, whose element type is fixed to
							// FabricationPart, the element type passed here is taken from the
							// element itself.
							FormType fm = e.GetFormType(e.GetRevitElementType());
							newView = new FamilyView()
							{
								Category = _category,
								FamilyName = _familyName,
								Type = _type,
								CalculatedFormType = FormTypes.FormTypeGroupByFormType.ContainsKey(fm) ?
									FormTypes.FormTypeGroupByFormType[fm] : 0
							};

							Families.Add(newView);
						}
						else
						{
							Families.Add(newView.CloneFamilyView());
						}
					}
				}
			}

			// Each calculated group appears once among the filter options; for example, rows with
			// groups X, X and 0 give two options.
			FabPartsCalculatedFormTypeFilters = FabParts.Select(x => x.CalculatedFormType).Distinct().ToList();
			FamiliesCalculatedFormTypeFilters = Families.Select(x => x.CalculatedFormType).Distinct().ToList();
		}
	}
}

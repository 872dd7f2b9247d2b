/*
 * Builds the list of tag families offered when renumbering field points in a Revit document, and
 * picks the tag that starts out selected. The document must be stored before GetFieldPointTags
 * runs, because both of its collectors query it. The tag whose name matches
 * Settings.RenumberTagName is chosen first; if none matches, the first tag is used. If the list is
 * empty, a placeholder tag named EmptyTagName is added, so AnnotationTags always has at least one
 * entry and SelectedTag is never null.
 */
using Autodesk.Revit.DB;
using ObroLix.FieldPoints;
using ObroLix.FieldPoints.PointManager.ViewModels;
using ObroLix.HELPERS.Annotations;
using BradeLia.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FieldPoints.PointManager.Revit
{
    public class RenumberFieldPointsViewModel_Revit : RenumberFieldPointsViewModel
    {
        private readonly Document _document;

        public RenumberFieldPointsViewModel_Revit(PointManagerSettings settings, Document document, IEnumerable<FieldPointViewModel> fieldPoints) : base(settings, fieldPoints)
        {
            _document = document;
            AnnotationTags = GetFieldPointTags(fieldPoints);
            if (AnnotationTags.Any())
            {
                // The name match ignores case, so a setting of "pipe tag" selects a tag named
                // "Pipe Tag".
                SelectedTag = AnnotationTags.FirstOrDefault(t => string.Equals(t.TagName, Settings.RenumberTagName, StringComparison.OrdinalIgnoreCase))
                              ?? AnnotationTags.First();
            }
            else
            {
                AnnotationTags.Add(new FieldPointTag_Revit(EmptyTagName, BuiltInCategory.INVALID));
                SelectedTag = AnnotationTags.First();
            }

            // These notices are raised only after AnnotationTags and SelectedTag hold their final
            // values, so listeners re-read them in that state.
            NotifyPropertyChanged(nameof(IsPlaceTagAvailable));
            NotifyPropertyChanged(nameof(IsDataValid));
        }

        protected override List<FieldPointTag> GetFieldPointTags(IEnumerable<FieldPointViewModel> fieldPoints)
        {
            var tags = new List<FieldPointTag>();
            // Only Revit-backed field points add categories, and Distinct means each element
            // category is looked up only once.
            var builtInCategories = fieldPoints.OfType<FieldPointViewModel_Revit>()
                .Select(p => p.RevitElementCategory)
                .Distinct();
            foreach (var cat in builtInCategories)
            {
                var tagCategory = BuiltInCategory.INVALID;
                // A category with no entry in ElementTagCategoryMappings stays INVALID, so its
                // points add no tags.
                if (cat != BuiltInCategory.INVALID && TagUtils.ElementTagCategoryMappings.ContainsKey(cat))
                    tagCategory = TagUtils.ElementTagCategoryMappings[cat];
                if (tagCategory != BuiltInCategory.INVALID)
                {
                    // Each FamilySymbol adds one entry, so a family with several types gives
                    // repeated names. Each tag stores the element category cat, not the tag
                    // category.
                    var familyNames = new FilteredElementCollector(_document)
                        .OfClass(typeof(FamilySymbol))
                        .OfCategory(tagCategory)
                        .Cast<FamilySymbol>()
                        .Select(t => t.FamilyName);
                    foreach (var familyName in familyNames)
                        tags.Add(new FieldPointTag_Revit(familyName, cat));
                }
            }

            // Family symbols in one fixed category are added whatever field points were passed.
            // Each is paired with another fixed category value.
            var opening = new FilteredElementCollector(_document)
                .OfClass(typeof(FamilySymbol))
                .OfCategory((BuiltInCategory)(-2005022))
                .Cast<FamilySymbol>()
                .Select(t => t.FamilyName);
            foreach (var o in opening)
                tags.Add(new FieldPointTag_Revit(o, (BuiltInCategory)(-2000002)));

            return tags;
        }
    }
}

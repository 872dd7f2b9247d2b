/*
 * Extension methods that link Revit dimension types and dimensions to the add-in's dimension rule
 * model. Document dimension types are narrowed to linear and angular styles, looked up by name
 * with a fallback to the first one, and mapped onto the add-in's style enum. Spool sheet settings
 * become builder options and then a data model, whose rules take their type names and selection
 * flags from those options. For a dimension in the document, below-text and the baseline text
 * offset are written onto it, using reference pairs taken per segment from the dimension's
 * References array.
 */
using Autodesk.Revit.DB;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ObroLix.HELPERS.Extensions
{
    /// <summary>
    /// Stateless apart from the read-only style map, so its methods can be called in any order.
    /// </summary>
    internal static class DimensionExtensions_4_4_2_2
    {
        /// <summary>
        /// Only Linear and Angular have entries; AsBradeliaDimensionStyleType turns every other
        /// Revit style into None.
        /// </summary>
        private static Dictionary<DimensionStyleType, Dimensions.Common.Enumerations.BradeliaDimensionStyleType> DimensionStyleTypeMap_RevitToBradelia
            = new Dictionary<DimensionStyleType, Dimensions.Common.Enumerations.BradeliaDimensionStyleType>()
            {
                { DimensionStyleType.Linear, Dimensions.Common.Enumerations.BradeliaDimensionStyleType.Linear },
                { DimensionStyleType.Angular, Dimensions.Common.Enumerations.BradeliaDimensionStyleType.Angular }
            };


        /// <summary>
        /// Keeps only linear and angular types whose Name differs from their FamilyName, in
        /// collector order; a document with no such types gives an empty list, not null.
        /// </summary>
        internal static List<DimensionType> GetFilteredDimensionTypes(this Document doc)
        {
            List<DimensionType> dimensionTypes = new FilteredElementCollector(doc).OfClass(typeof(DimensionType))
                .Cast<DimensionType>().ToList();

            if(dimensionTypes == null)
            {
                dimensionTypes = new List<DimensionType>();
            }

            List<DimensionStyleType> _dimensionStyleTypes = new List<DimensionStyleType>
            {
                DimensionStyleType.Linear,
                DimensionStyleType.Angular
            };

            return dimensionTypes.Where(x => _dimensionStyleTypes.Contains(x.StyleType) 
                                            && x.Name != x.FamilyName).ToList();
        }


       

        /// <summary>
        /// Searches only the filtered linear and angular types, so a type of another style with the
        /// requested name is never returned.
        /// </summary>
        internal static DimensionType GetDimensionType(this Document doc, string typeName)
        {
            return GetFilteredDimensionTypes(doc).GetDimensionType(typeName);
        }

        /// <summary>
        /// Falls back to the first type when no name matches; for example names A and B with "C"
        /// requested gives A. An empty sequence gives null, and a miss enumerates the sequence
        /// twice.
        /// </summary>
        internal static DimensionType GetDimensionType(this IEnumerable<DimensionType> dimensionTypes, string typeName)
        {
            return dimensionTypes.FirstOrDefault(p => p.Name == typeName)
                            ?? dimensionTypes.FirstOrDefault();
        }



        /// <summary>
        /// The model type carries the Revit name and the mapped style, which is None for anything
        /// but linear or angular.
        /// </summary>
        internal static Dimensions.UI.DataModels.ModelDimensionType AsBradeliaDimensionType(this DimensionType revitDimensionType)
        {
            var dimensionStyleType = revitDimensionType.StyleType.AsBradeliaDimensionStyleType();
            return new Dimensions.UI.DataModels.ModelDimensionType(revitDimensionType.Name, dimensionStyleType);
        }

        internal static Dimensions.Common.Enumerations.BradeliaDimensionStyleType AsBradeliaDimensionStyleType(this DimensionStyleType revitDimensionStyleType)
        {
            // The key check keeps unmapped styles from throwing KeyNotFoundException on the
            // indexer below.
            if (!DimensionStyleTypeMap_RevitToBradelia.ContainsKey(revitDimensionStyleType))
            {
                return Dimensions.Common.Enumerations.BradeliaDimensionStyleType.None;
            }

            return DimensionStyleTypeMap_RevitToBradelia[revitDimensionStyleType];
        }








        /// <summary>
        /// Reads the type through the definition's builder rule, so the rule's stored type name
        /// decides the result.
        /// </summary>
        public static Dimensions_Revit.BIMPro_DimensionType_4_4_2_2 GetDimensionType(this Dimensions_Revit.DimensionDefinition_4_4_2_2 definition, Document doc)
        {
            return definition.Builder.Rule.GetDimensionType(doc);
        }

        /// <summary>
        /// A new wrapper is built on every call from the rule's type name and the document; nothing
        /// is cached.
        /// </summary>
        public static Dimensions_Revit.BIMPro_DimensionType_4_4_2_2 GetDimensionType(this Dimensions.Common.Interfaces.IDimensionOptions rule, Document doc)
        {
            return new Dimensions_Revit.BIMPro_DimensionType_4_4_2_2(rule.DimensionType, doc);
        }




        /// <summary>
        /// The first angular and first linear filtered types, in collector order, seed the options;
        /// the converted model then loses its GridToGrid and Layout rules.
        /// </summary>
        public static Dimensions_Revit.DimensionDataModel_Revit_4_4_2_2 ConvertToDataModel(this ViewFrames_Revit.Sheets.SpoolSheetSettings settings, Document doc, string path = null)
        {
            List<DimensionType> dimensionTypes = doc.GetFilteredDimensionTypes();

            // A style the document has no type of gives no type, and its rules keep their own.
            var angularType = dimensionTypes.Where(x => x.StyleType.AsBradeliaDimensionStyleType() == Dimensions.Common.Enumerations.BradeliaDimensionStyleType.Angular).Select(x => new Dimensions_Revit.BIMPro_DimensionType_4_4_2_2(x.Name, doc)).FirstOrDefault();
            var linearType = dimensionTypes.Where(x => x.StyleType.AsBradeliaDimensionStyleType() == Dimensions.Common.Enumerations.BradeliaDimensionStyleType.Linear).Select(x => new Dimensions_Revit.BIMPro_DimensionType_4_4_2_2(x.Name, doc)).FirstOrDefault();

            // Either type may be null here, and the rule loop in the options overload then leaves
            // that style's rule type names as they were.
            var options = settings.AsBRADELIA_DimensionBuilderOptions(angularType, linearType);

            var dataModel = options.ConvertToDataModel(doc, path);

            // Rules is replaced by a new collection rather than edited in place, so code holding
            // the old collection instance still sees the unfiltered rules.
            dataModel.Rules = new System.Collections.ObjectModel.ObservableCollection<Dimensions.IDimensionRule_4_4_2_2>(dataModel.Rules.Where(x => x.BradeLiaDimension != Dimensions.Common.Enumerations.BradeLiaDimensions.GridToGrid
                && x.BradeLiaDimension != Dimensions.Common.Enumerations.BradeLiaDimensions.Layout));

            return dataModel;
        }

        /// <summary>
        /// Rule flags are set from the options after the model has loaded its rules from the
        /// settings, so these values override whatever the settings file held.
        /// </summary>
        public static Dimensions_Revit.DimensionDataModel_Revit_4_4_2_2 ConvertToDataModel(this Dimensions.BRADELIA_DimensionBuilderOptions_4_4_2_2 options, Document doc, string path = null)
        {
            // A null, empty or nonexistent path falls back to the expanded %Temp% folder, so a
            // mistyped path silently loads from there instead.
            BradeLia.XMLSettings.SettingsXML<Dimensions.DimensionSettings_4_4_2_2> settingsXML
                = new BradeLia.XMLSettings.SettingsXML<Dimensions.DimensionSettings_4_4_2_2>(string.IsNullOrEmpty(path) || !File.Exists(path) ? Environment.ExpandEnvironmentVariables("%Temp%") : path, null, null, true);

            // The rules iterated below are the ones this model built from the document and the
            // loaded settings.
            Dimensions_Revit.DimensionDataModel_Revit_4_4_2_2 dimensionDataModel = new Dimensions_Revit.DimensionDataModel_Revit_4_4_2_2(doc, settingsXML.XMLSettings);
            foreach (var rule in dimensionDataModel.Rules)
            {
                // Each rule takes the angular or linear type name by its own style, or keeps its
                // own when the options have no type of that style. Rules of any other style get an
                // empty type name.
                rule.DimensionType = rule.BradeliaDimensionStyleType == Dimensions.Common.Enumerations.BradeliaDimensionStyleType.Angular ? options.AngularDimensionType?.TypeName ?? rule.DimensionType :
                                        rule.BradeliaDimensionStyleType == Dimensions.Common.Enumerations.BradeliaDimensionStyleType.Linear ? options.LinearDimensionType?.TypeName ?? rule.DimensionType : string.Empty;

                // Each case casts with as and relies on the rule object being of the class
                // matching its kind; a mismatch would leave a null and throw on the property
                // write.
                switch (rule.BradeLiaDimension)
                {
                    // Angles are selected unless the option is None, and 45-degree angles are
                    // added only for Include45s; for example Include45s gives selected with 45s,
                    // None gives neither.
                    case Dimensions.Common.Enumerations.BradeLiaDimensions.Angles:
                        ((rule as Dimensions.DimensionRules.DimensionRule_Angles_4_4_2_2)).IsSelected = options.AngularDimensionOption != Dimensions.Common.Enumerations.AngularDimensionOptions.None;
                        ((rule as Dimensions.DimensionRules.DimensionRule_Angles_4_4_2_2)).Include45s = options.AngularDimensionOption == Dimensions.Common.Enumerations.AngularDimensionOptions.Include45s;
                        break;
                    // Rotations follow the same angular option as Angles, so the two rules are
                    // always switched together.
                    case Dimensions.Common.Enumerations.BradeLiaDimensions.Rotations:
                        ((rule as Dimensions.DimensionRules.DimensionRule_Rotations_4_4_2_2)).IsSelected = options.AngularDimensionOption != Dimensions.Common.Enumerations.AngularDimensionOptions.None;
                        ((rule as Dimensions.DimensionRules.DimensionRule_Rotations_4_4_2_2)).Include45s = options.AngularDimensionOption == Dimensions.Common.Enumerations.AngularDimensionOptions.Include45s;
                        break;
                    // Taps are always selected with below text; their straight end is the first
                    // enum value whose description equals OLetDimensionType.
                    case Dimensions.Common.Enumerations.BradeLiaDimensions.Taps:
                        var tapRule = (rule as Dimensions.DimensionRules.DimensionRule_Taps_4_4_2_2);

                        (rule as Dimensions.DimensionRules.DimensionRule_Taps_4_4_2_2).StraightEndToDimension =
                            ((Dimensions.Common.Enumerations.DimensionedEndOfStraight[])Enum.GetValues(typeof(Dimensions.Common.Enumerations.DimensionedEndOfStraight)))
                                .Cast<Dimensions.Common.Enumerations.DimensionedEndOfStraight>()
                                .FirstOrDefault(x => x.GetDescription() == options.OLetDimensionType);
                        tapRule.IsSelected = true;
                        tapRule.AddBelowText = true;

                        break;
                    // OLets use the same description match as Taps and are likewise always
                    // selected with below text.
                    case Dimensions.Common.Enumerations.BradeLiaDimensions.OLets:
                        var oletRule = (rule as Dimensions.DimensionRules.DimensionRule_OLets_4_4_2_2);

                        (rule as Dimensions.DimensionRules.DimensionRule_OLets_4_4_2_2).StraightEndToDimension =
                            ((Dimensions.Common.Enumerations.DimensionedEndOfStraight[])Enum.GetValues(typeof(Dimensions.Common.Enumerations.DimensionedEndOfStraight)))
                                .Cast<Dimensions.Common.Enumerations.DimensionedEndOfStraight>()
                                .FirstOrDefault(x => x.GetDescription() == options.OLetDimensionType);
                        oletRule.IsSelected = true;
                        oletRule.AddBelowText = true;

                        break;
                    // Hangers follow DimensionHangers, and only bearer hangers, not clevis
                    // hangers, serve as datums.
                    case Dimensions.Common.Enumerations.BradeLiaDimensions.Hangers:
                        ((rule as Dimensions.DimensionRules.DimensionRule_Hangers_4_4_2_2)).IsSelected = options.DimensionHangers;
                        ((rule as Dimensions.DimensionRules.DimensionRule_Hangers_4_4_2_2)).UseBearerHangersAsDatums = true;
                        ((rule as Dimensions.DimensionRules.DimensionRule_Hangers_4_4_2_2)).UseClevisHangersAsDatums = false;
                        break;
                    // Straights, Offsets and OverallRuns are all deselected together when
                    // OLetsOnly is set.
                    case Dimensions.Common.Enumerations.BradeLiaDimensions.Straights:
                        ((rule as Dimensions.DimensionRules.DimensionRule_Straights_4_4_2_2)).IsSelected = !options.OLetsOnly;
                        ((rule as Dimensions.DimensionRules.DimensionRule_Straights_4_4_2_2)).AddBelowText = true;
                        break;
                    case Dimensions.Common.Enumerations.BradeLiaDimensions.Offsets:
                        ((rule as Dimensions.DimensionRules.DimensionRule_Offsets_4_4_2_2)).IsSelected = !options.OLetsOnly;
                        ((rule as Dimensions.DimensionRules.DimensionRule_Offsets_4_4_2_2)).AddBelowText = true;
                        break;
                    // Overall runs also include the superset and break at tees and wyes whenever
                    // selected.
                    case Dimensions.Common.Enumerations.BradeLiaDimensions.OverallRuns:
                        ((rule as Dimensions.DimensionRules.DimensionRule_OverallRun_4_4_2_2)).IsSelected = !options.OLetsOnly;
                        ((rule as Dimensions.DimensionRules.DimensionRule_OverallRun_4_4_2_2)).AddBelowText = true;
                        ((rule as Dimensions.DimensionRules.DimensionRule_OverallRun_4_4_2_2)).IncludeSuperSet = true;
                        ((rule as Dimensions.DimensionRules.DimensionRule_OverallRun_4_4_2_2)).BreakAtTeesAndWyes = true;
                        break;
                    // Selected unless the option is None; X is always included, while Y and Z need
                    // AllDirections, so any other non-None option gives an X-only overall.
                    case Dimensions.Common.Enumerations.BradeLiaDimensions.OverallEdgeToEdge:
                        ((rule as Dimensions.DimensionRules.DimensionRule_OverallEdgeToEdge_4_4_2_2)).IsSelected = options.OverallDimensionOption != Dimensions.Common.Enumerations.OverallDimensionOptions.None;
                        ((rule as Dimensions.DimensionRules.DimensionRule_OverallEdgeToEdge_4_4_2_2)).AddBelowText = true;
                        ((rule as Dimensions.DimensionRules.DimensionRule_OverallEdgeToEdge_4_4_2_2)).IncludeX = true;
                        ((rule as Dimensions.DimensionRules.DimensionRule_OverallEdgeToEdge_4_4_2_2)).IncludeY = options.OverallDimensionOption == Dimensions.Common.Enumerations.OverallDimensionOptions.AllDirections;
                        ((rule as Dimensions.DimensionRules.DimensionRule_OverallEdgeToEdge_4_4_2_2)).IncludeZ = options.OverallDimensionOption == Dimensions.Common.Enumerations.OverallDimensionOptions.AllDirections;
                        break;
                    // Any other rule kind is turned off, though it still received a type name
                    // above.
                    default:
                        rule.IsSelected = false;
                        break;
                }
            }

            return dimensionDataModel;
        }



        /// <summary>
        /// With two references or fewer the dimension gets one below-text for the whole; otherwise
        /// each segment gets its own.
        /// </summary>
        public static void AddBelowText(this Dimension dimension, Dimensions_Revit.DimensionDefinition_4_4_2_2 definition, bool isBaseline)
        {
            Document doc = dimension.Document;
            // The single text is written only when both end references exist and the text is not
            // blank, and the method returns here in every such case.
            if (definition.ReferenceArray.Size <= 2)
            {
                if (definition.LeftReference != null && definition.RightReference != null)
                {
                    var text = definition.GetText();
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        dimension.Below = text;
                    }
                }
                return;
            }

            Reference _baseLineRef = null;
            // For baseline dimensions the first resolved reference on a straight element, searched
            // across all segment pairs, becomes the shared start of every segment.
            if (isBaseline)
            {
                _baseLineRef = dimension
                    .Segments
                    .OfType<DimensionSegment>()
                    .SelectMany((segment, index) =>
                    {
                        return dimension.GetSegmentReferences(index).Select(reference => definition.GetDimensionableReference(reference, doc));
                    })
                    .FirstOrDefault(x => x.Element.IsStraight)?.Reference;
            }


            // Segment i pairs References[i] with References[i+1], or the baseline reference with
            // References[i+1]; for three references, segment 1 uses references 1 and 2. Segments
            // whose pair cannot be resolved or whose text is blank are left unchanged.
            dimension.Segments
                .OfType<DimensionSegment>()
                .Select((segment, index) => new { segment, dimensionableReferences = definition.GetSegmentDimensionableReferences(index, _baseLineRef) })
                .Where(x => x.dimensionableReferences.HasValue)
                .ToList()
                .Select(x => new { x.segment, text = definition.GetSegmentText(x.dimensionableReferences.Value.Item1, x.dimensionableReferences.Value.Item2, true) })
                .Where(x => !string.IsNullOrWhiteSpace(x.text))
                .ToList()
                .ForEach(x => x.segment.Below = x.text);
        }


        /// <summary>
        /// Returns null when the dimension lacks the baseline text offset parameter, and otherwise
        /// returns the parameter whether or not it was written.
        /// </summary>
        public static Parameter SetBaselineOffset(this Dimension dimension, Dimensions_Revit.BIMPro_DimensionType_4_4_2_2 dimensionType, Dimensions_Revit.DimensionDefinition_4_4_2_2 dimensionDefinition, bool addBelowText)
        {
            var baselineOffsetParam = dimension.get_Parameter(BuiltInParameter.DIM_BASELINE_TEXT_OFFSET);
            var isTextBaseLineParamReadOnly = dimension.IsBaseline(baselineOffsetParam);
            if (isTextBaseLineParamReadOnly == null)
            {
                return null;
            }

            // The flag holds true when the parameter is writable, and a zero text-line offset
            // direction skips the write.
            if (isTextBaseLineParamReadOnly.GetValueOrDefault()
                && !dimensionDefinition.TextLineOffsetDirection.IsAlmostEqualTo(XYZ.Zero))
            {
                // Below text needs more room: TextOffset 0.01 and TextSize 0.01 give 0.09 with
                // below text and 0.03 without.
                var baselineOffset = addBelowText ? dimensionType.TextOffset + (8 * dimensionType.TextSize) : dimensionType.TextOffset + (2 * dimensionType.TextSize);
                baselineOffsetParam.Set(baselineOffset);
            }

            return baselineOffsetParam;
        }

        /// <summary>
        /// Null when the parameter is absent, true when it is writable, false when it is read-only.
        /// </summary>
        public static bool? IsBaseline(this Dimension dim, Parameter baselineOffsetParam = null)
        {
            baselineOffsetParam = baselineOffsetParam ?? dim.get_Parameter(BuiltInParameter.DIM_BASELINE_TEXT_OFFSET);

            return baselineOffsetParam == null ? (bool?)null : !baselineOffsetParam.IsReadOnly;
        }

        /// <summary>
        /// The index must be below References.Size minus one; OfType drops null entries, so the
        /// list can hold fewer than two references.
        /// </summary>
        public static List<Reference> GetSegmentReferences(this Dimension dim, int segmentIndex)
        {
            var ref1 = dim.References[segmentIndex];
            var ref2 = dim.References[segmentIndex + 1];
            return new List<Reference>() { ref1, ref2 }.OfType<Reference>().ToList();
        }

        /// <summary>
        /// The baseline reference, when given, replaces the segment's own first reference; the
        /// tuple is always returned, never null, even when an entry is null.
        /// </summary>
        public static (Reference, Reference)? GetSegmentReferences(this Dimension dim, int segmentIndex, Reference baselineReference)
        {
            var ref1 = baselineReference ?? dim.References[segmentIndex];
            var ref2 = dim.References[segmentIndex + 1];
            return (ref1, ref2);
        }

        /// <summary>
        /// Gives null when the definition or its dimension is missing or either segment reference
        /// is null; otherwise both references are resolved against the dimension's own document.
        /// </summary>
        public static (Dimensions_Revit.DimensionableReference_4_4_2_2 primaryRef, Dimensions_Revit.DimensionableReference_4_4_2_2 secondaryRef)? GetSegmentDimensionableReferences(
            this Dimensions_Revit.DimensionDefinition_4_4_2_2 dimensionDefinition, int segmentIndex, Reference baselineReference)
        {
            if (dimensionDefinition == null || dimensionDefinition.Dimension == null)
            {
                return null;
            }
            var doc = dimensionDefinition.Dimension.Document;
            var segmentRefs = dimensionDefinition.Dimension.GetSegmentReferences(segmentIndex, baselineReference);
            if (segmentRefs?.Item1 == null || segmentRefs?.Item2 == null)
            {
                return null;
            }

            var primaryRef = dimensionDefinition.GetDimensionableReference(segmentRefs.Value.Item1, doc);
            var secondaryRef = dimensionDefinition.GetDimensionableReference(segmentRefs.Value.Item2, doc);
            return (primaryRef, secondaryRef);
        }
    }
}

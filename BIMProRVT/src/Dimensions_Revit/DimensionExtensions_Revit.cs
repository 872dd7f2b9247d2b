using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using Dimensions.DimensionRules;
using Dimensions.UI.DataModels;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit
{
   internal static class DimensionExtensions_Revit
   {
      /// <summary>
      /// Maps only the two Revit style types this add-in dimensions with; any other style type
      /// converts to None in AsBradeliaDimensionStyleType.
      /// </summary>
      private static Dictionary<DimensionStyleType, BradeliaDimensionStyleType> DimensionStyleTypeMap_RevitToBradelia = new Dictionary<DimensionStyleType, BradeliaDimensionStyleType>
      {
         { DimensionStyleType.Linear, BradeliaDimensionStyleType.Linear},
         { DimensionStyleType.Angular, BradeliaDimensionStyleType.Angular}
      };

      /// <summary>
      /// Returns the linear and angular dimension types of the document, leaving out any type whose
      /// name equals its family name.
      /// </summary>
      internal static List<DimensionType> GetFilteredDimensionTypes(this Document doc)
      {
         var enumerable = new FilteredElementCollector(doc).OfClass(typeof(DimensionType)).Cast<DimensionType>().ToList();
         if (enumerable == null)
         {
            enumerable = new List<DimensionType>();
         }
         var _dimensionStyleTypes = new List<DimensionStyleType>() { DimensionStyleType.Linear, DimensionStyleType.Angular };
         return enumerable.Where((DimensionType x) =>
         {
            // A type named the same as its family is not kept, so only distinctly named types are
            // offered.
            if (_dimensionStyleTypes.Contains(x.StyleType) && x.Name != x.FamilyName)
            {
               return true;
            }

            return false;
         }).ToList();
      }

      /// <summary>
      /// Falls back to the first filtered type when no type has the given name, and returns null
      /// only when the document has no usable linear or angular type.
      /// </summary>
      internal static DimensionType GetDimensionType(this Document doc, string typeName)
      {
         return GetFilteredDimensionTypes(doc).GetDimensionType(typeName);
      }

      internal static DimensionType GetDimensionType(this IEnumerable<DimensionType> dimensionTypes, string typeName)
      {
         // Name match is exact and case-sensitive; with duplicate names the first in collector
         // order wins.
         return dimensionTypes.FirstOrDefault((DimensionType p) =>
         {
            return p.Name == typeName;
         }) ?? dimensionTypes.FirstOrDefault();
      }


      internal static ModelDimensionType AsBradeliaDimensionType(this DimensionType revitDimensionType)
      {
         var dimensionStyleType = revitDimensionType.StyleType.AsBradeliaDimensionStyleType();
         return new ModelDimensionType(revitDimensionType.Name, dimensionStyleType);
      }

      internal static BradeliaDimensionStyleType AsBradeliaDimensionStyleType(this DimensionStyleType revitDimensionStyleType)
      {
         // Unmapped style types give None instead of throwing a KeyNotFoundException.
         if(!DimensionStyleTypeMap_RevitToBradelia.ContainsKey(revitDimensionStyleType))
         {
            return BradeliaDimensionStyleType.None;
         }
         return DimensionStyleTypeMap_RevitToBradelia[revitDimensionStyleType];
      }

      ///<inheritdoc cref="GetDimensionType(IDimensionOptions, Document)"/>
      public static BIMPro_DimensionType GetDimensionType(this DimensionDefinition_Revit definition, Document doc)
      {
         return definition.Builder.Rule.GetDimensionType(doc);
      }

      ///<summary>
      /// Returns a <see cref="BIMPro_DimensionType"/> if the passed <see cref="IDimensionOptions"/> has a dimension type and a <see cref="Document"/> has a dimension type that
      /// corresponds to the dimension rule's type.
      ///</summary>
      public static BIMPro_DimensionType GetDimensionType(this IDimensionOptions rule, Document doc)
      {
         return new BIMPro_DimensionType(rule.DimensionType, doc);
      }

      /// <summary>
      /// Builds the full rule set from the quick options, turning each rule on or off and filling
      /// its settings; a missing or absent settings path falls back to the expanded Temp variable.
      /// </summary>
      public static DimensionDataModel_Revit ConvertToDataModel(this Dimensions.BRADELIA_DimensionBuilderOptions options, Document doc, string path = null)
      {
         var _settingsXml = new SettingsXML<Dimensions.DimensionSettings>(string.IsNullOrEmpty(path) || !System.IO.File.Exists(path) ? Environment.ExpandEnvironmentVariables("%Temp%") : path, null, null, true);
         var dataModel = new DimensionDataModel_Revit(doc, _settingsXml.XMLSettings);
         var rules = dataModel.Rules.Select((Dimensions_Revit.UI.IDimensionRule_ViewModel p) => { return p.DimensionRule; });
         foreach(var rule in rules)
         {
            // Rules that are neither angular nor linear get an empty type name, so no dimension
            // type is chosen for them; a rule of a style the options have no type of keeps its own.
            rule.DimensionType = rule.BradeliaDimensionStyleType == BradeliaDimensionStyleType.Angular ? options.AngularDimensionType?.TypeName ?? rule.DimensionType :
               rule.BradeliaDimensionStyleType == BradeliaDimensionStyleType.Linear ? options.LinearDimensionType?.TypeName ?? rule.DimensionType :
               string.Empty;
            
            // Each case casts the rule to its concrete type, so a rule whose BradeLiaDimension
            // does not match its class would throw a NullReferenceException here.
            switch(rule.BradeLiaDimension)
            {
               // Angles and rotations share one setting: None turns both off, and Include45s is
               // set only by that exact option.
               case BradeLiaDimensions.Angles:
               case BradeLiaDimensions.Rotations:
               {
                  var angularRule = rule as IDimensionOptions_Angular;
                  rule.IsSelected = options.AngularDimensionOption != AngularDimensionOptions.None;
                  angularRule.Include45s = options.AngularDimensionOption == AngularDimensionOptions.Include45s;
                  break;
               }
               // The end to dimension is matched by description text against OLetDimensionType; no
               // match leaves the enum default value.
               case BradeLiaDimensions.Taps:
               {
                  (rule as DimensionRule_Taps).StraightEndToDimension = Enum.GetValues(typeof(DimensionedEndOfStraight))
                     .Cast<DimensionedEndOfStraight>().FirstOrDefault((DimensionedEndOfStraight x) => x.GetDescription() == options.OLetDimensionType);
                  (rule as DimensionRule_Taps).IsSelected = true;
                  (rule as DimensionRule_Taps).AddBelowText = true;
                  break;
               }
               case BradeLiaDimensions.OLets:
               {
                  (rule as DimensionRule_OLets).StraightEndToDimension = Enum.GetValues(typeof(DimensionedEndOfStraight))
                     .Cast<DimensionedEndOfStraight>().FirstOrDefault((DimensionedEndOfStraight x) => x.GetDescription() == options.OLetDimensionType);
                  (rule as DimensionRule_OLets).IsSelected = true;
                  (rule as DimensionRule_OLets).AddBelowText = true;
                  break;
               }
               // Hangers always use bearer hangers as datums and never clevis hangers.
               case BradeLiaDimensions.Hangers:
               {
                  (rule as DimensionRule_Hangers).IsSelected = options.DimensionHangers;
                  (rule as DimensionRule_Hangers).UseBearerHangersAsDatums = true;
                  (rule as DimensionRule_Hangers).UseClevisHangersAsDatums = false;
                  break;
               }
               // Straights, offsets and overall runs are turned off when only o-lets are wanted.
               case BradeLiaDimensions.Straights:
               case BradeLiaDimensions.Offsets:
               {
                  var lRule = rule as IDimensionOptions_Linear;
                  rule.IsSelected = !options.OLetsOnly;
                  lRule.AddBelowText = true;
                  break;
               }
               case BradeLiaDimensions.OverallRuns:
               {
                  (rule as DimensionRule_OverallRun).IsSelected = !options.OLetsOnly;
                  (rule as DimensionRule_OverallRun).AddBelowText = true;
                  (rule as DimensionRule_OverallRun).IncludeSuperSet = true;
                  (rule as DimensionRule_OverallRun).BreakAtTeesAndWyes = true;
                  break;
               }

               // X is always included when this rule is on; Y and Z are added only for
               // AllDirections.
               case BradeLiaDimensions.OverallEdgeToEdge:
               {
                  (rule as DimensionRule_OverallEdgeToEdge).IsSelected = options.OverallDimensionOption != OverallDimensionOptions.None;
                  (rule as DimensionRule_OverallEdgeToEdge).AddBelowText = true;
                  (rule as DimensionRule_OverallEdgeToEdge).IncludeX = true;
                  (rule as DimensionRule_OverallEdgeToEdge).IncludeY = options.OverallDimensionOption == OverallDimensionOptions.AllDirections;
                  (rule as DimensionRule_OverallEdgeToEdge).IncludeZ = options.OverallDimensionOption == OverallDimensionOptions.AllDirections;
                  break;
               }

               // Any rule kind not handled above is turned off, so new rule kinds stay off until
               // given a case.
               default:
               {
                  rule.IsSelected = false;
                  break;
               }
            }
         }
         return dataModel;
      }

      /// <summary>
      /// Sets the text below the passed in <paramref name="dimension"/> based on the data in the given <paramref name="definition"/>, or finds and sets text below each segment of the
      /// <paramref name="dimension"/> if there are more dimension references in the corresponding <paramref name="definition"/>.
      /// </summary>
      public static void AddBelowText(this Dimension dimension, DimensionDefinition_Revit definition, ReferenceArray referenceArray, bool isBaseline)
      {
         var doc = dimension.Document;


         //If reference count is == to 2, then there is only one culprit here.
         if(referenceArray.Size <= 2)
         {
            // A single-segment dimension takes its text from the definition, and only when both
            // end references are set.
            if(definition.LeftReference != null && definition.RightReference != null)
            {            
               var severTxt = definition.GetText();

               //failsafe just to ensure that nothing goes wrong with the text.
               if(!string.IsNullOrWhiteSpace(severTxt))
               {
                  dimension.Below = severTxt;
               }
            }
         }
         else
         {
            Reference _baseLineRef = null;
            //Otherwise we have more segments to iterate.
            if(isBaseline)
            {
               // For baseline dimensions the first straight among all segment references becomes
               // the shared left reference, so each segment text is measured from that straight.
               var references = dimension.Segments.OfType<DimensionSegment>()
                  .SelectMany((segment, index) => dimension.GetSegmentReferences(index).Select(reference => definition.GetDimensionableReference(reference, doc)));
               _baseLineRef = references.FirstOrDefault((DimensionableReference_Revit x) => x.Element.IsStraight)?.GetReference();
            }

            // Segments whose references cannot be resolved are skipped and keep their current
            // text.
            var segmentReferences = dimension.Segments.OfType<DimensionSegment>()
               .Select((segment, index) => new { segment, dimensionableReferences = definition.GetSegmentDimensionableReferences(index, _baseLineRef) })
               .Where(x => x.dimensionableReferences != null).ToList();
            var segmentTexts = segmentReferences.Select(
               x => new { segment = x.segment, text = definition.GetSegmentText(x.dimensionableReferences.Value.leftRef, x.dimensionableReferences.Value.rightRef, true) })
               .Where(x => !string.IsNullOrWhiteSpace(x.text));
            // Blank texts are filtered out, so existing text below a segment is never cleared.
            segmentTexts.ToList().ForEach(x => x.segment.Below = x.text);
         }
      }

      ///<summary>
      /// Sets the Baseline Offset <see cref="Parameter"/> to a value that will add non-zero offset to the baseline if the baseline is a vertical line, accounting for the requisite
      /// text size.
      /// </summary>
      /// <returns>
      /// Returns null if the dimension is not a baseline dimension.
      /// </returns>
      public static Parameter SetBaselineOffset(this Dimension dimension, BIMPro_DimensionType dimensionType, DimensionDefinition_Revit dimensionDefinition, bool addBelowText)
      {
         //Use the older BuiltInParameter to get Dimension Baseline
         Parameter baselineOffsetParam = dimension.get_Parameter((BuiltInParameter)(-1006477L));
         // A null result means the dimension has no baseline offset parameter, so nothing is set.
         var isBaseline = dimension.IsBaseline(baselineOffsetParam);
         if(!isBaseline.HasValue)
         {
            return null;
         }

         // The offset is set only on baseline dimensions whose text offset direction is non-zero.
         if(isBaseline.GetValueOrDefault() && !dimensionDefinition.TextLineOffsetDirection.IsAlmostEqualTo(XYZ.Zero))
         {
            // Below text needs more room: with text offset 1 and text size 2, the value is 1 + 8*2
            // = 17 with below text, or 1 + 2*2 = 5 without.
            var offsetVal = addBelowText? dimensionType.TextOffset + (8 * dimensionType.TextSize) : dimensionType.TextOffset + (2 * dimensionType.TextSize);
            baselineOffsetParam.Set(offsetVal);
         }
         return baselineOffsetParam;
      }

      ///<summary>Returns null when not a basline dimension, and true/false when one or the other.</summary>
      public static bool? IsBaseline(this Dimension dim, Parameter baselineOffsetParam = null)
      {
         baselineOffsetParam = baselineOffsetParam ?? dim.get_Parameter((BuiltInParameter)(-1006477L));
         // A present but read-only parameter means the dimension is not a baseline one.
         return baselineOffsetParam == null ? (bool?)null : !baselineOffsetParam.IsReadOnly;
      }

      ///<summary>Returns a list of references using the <paramref name="segmentIndex"/> passed in</summary>
      public static List<Reference> GetSegmentReferences(this Dimension dim, int segmentIndex)
      {
         // Segment i spans references i and i+1, so the index must be less than the reference
         // count minus one.
         var startRef = dim.References[segmentIndex];
         var endRef = dim.References[segmentIndex + 1];

         // OfType drops null references, so the list may hold fewer than two items.
         return new List<Reference> { startRef, endRef }.OfType<Reference>().ToList();
      }
      ///<summary>
      /// Get a tuple with the first reference being the <paramref name="baselineReference"/> if it isn't null, and the second reference being the final
      /// reference of the segment at the index. 
      /// Otherwise, returns reference of the segment.
      /// </summary>
      public static (Reference leftRef, Reference rightRef)? GetSegmentReferences(this Dimension dim, int segmentIndex, Reference baselineReference)
      {
         // With a baseline reference every segment starts from it instead of its own first
         // reference.
         var leftRef = baselineReference ?? dim.References[segmentIndex];
         var rightRef = dim.References[segmentIndex + 1];

         return (leftRef: leftRef, rightRef: rightRef);
      }

      ///<summary>
      /// <inheritdoc cref="GetSegmentReferences(Dimension, int, Reference)"/><br/><br/>
      /// But here, the references are passed into an Equivalent <see cref="DimensionableReference_Revit"/> type.
      /// </summary>
      public static (DimensionableReference_Revit leftRef, DimensionableReference_Revit rightRef)? GetSegmentDimensionableReferences(this DimensionDefinition_Revit dimensionDefinition, int segmentIndex, Reference baselineReference)
      {
         if(dimensionDefinition == null || dimensionDefinition.Dimension == null)
         {
            return null;
         }
         var doc = dimensionDefinition.Dimension.Document;
         var segmentReferences = dimensionDefinition.Dimension.GetSegmentReferences(segmentIndex, baselineReference);
         // Returns null when either end reference is missing, which callers read as a segment to
         // skip.
         if(segmentReferences?.leftRef == null || segmentReferences?.rightRef == null)
         {
            return null;
         }
         return (leftRef: dimensionDefinition.GetDimensionableReference(segmentReferences.Value.leftRef, doc), rightRef: dimensionDefinition.GetDimensionableReference(segmentReferences.Value.rightRef, doc));
      }
   }
}

/*
 * Recomputes the length and weight shared parameters of elements that Revit reports as added or
 * modified in a project document. Run turns both id sets into elements and passes them through
 * UpdateParameters to UpdateLengthWeightParameters. For each element, that method takes its
 * computed length, optionally adds a random length parsed from feet-and-inches text, and writes
 * the result and the element's weight. UpdateParameters is public and static, so it can also be
 * called directly with any set of elements.
 */
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Maths.Units;
using BradeLia.Revit.PropertyData;
using PropertyDefinitions = BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Utilities;
using ObroLix.HELPERS.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Updaters
{
    internal class SharedParametersElementUpdater : DirectShapeFeatureUpdater
    {
        private static readonly List<PropertyDefinitions.Parameters.SharedParameterDefinition> _endPreps = new List<PropertyDefinitions.Parameters.SharedParameterDefinition>
        {
            PropDefs.BIMPro.m_end_prep_1,
            PropDefs.BIMPro.m_end_prep_2,
            PropDefs.BIMPro.m_end_prep_3,
            PropDefs.BIMPro.m_end_prep_4
        };

        public SharedParametersElementUpdater(AddInId id) :
                           base(id, new Guid("CF97547D-3944-4382-A29D-0A581D9AF0EA"))
        {
        }

        public static void UpdateParameters(Document doc, IEnumerable<Element> elements)
        {
            UpdateLengthWeightParameters(doc, elements);
        }

        public override string GetAdditionalInformation()
        {
            return "Shared Parameters Updater: Updates ITM Dimension, Weight, Length and Material Part Gauge and Material Part Thickness for duct only";
        }

        public override ChangePriority GetChangePriority()
        {
            return ChangePriority.Annotations;
        }

        public override string GetUpdaterName()
        {
            return "Shared Parameter Element Updater";
        }

        protected override void Run(UpdaterData data)
        {
            var doc = data.GetDocument();

            // Family documents are skipped entirely.
            if (!doc.IsFamilyDocument)
            {
                var modifiedElements = ElementSelections.GetElements(doc,
                    data.GetModifiedElementIds());
                var addedElements = ElementSelections.GetElements(doc,
                    data.GetAddedElementIds());
                // Concat keeps duplicates, so an element in both sets is processed twice.
                var allElements = modifiedElements.Concat(addedElements);

                UpdateParameters(doc, allElements);
            }
        }

        private static void UpdateLengthWeightParameters(Document doc, IEnumerable<Element> elements)
        {
            foreach (var e in elements)
            {
                var length = e.GetLength();
                // The random length is added only when the element's add-random flag reads true.
                if (ShouldAddRandomToLength(e))
                {
                    var randomLength = e.get_Parameter(KeyDefs.BIMPro.FpRandomLength.GUID);
                    // A missing or unset random-length parameter leaves the computed length
                    // unchanged.
                    if ((randomLength != null) && (randomLength.HasValue))
                    {
                        // The parameter's display string is parsed back as fractional feet-inches
                        // text rather than read as a raw number.
                        var randomDbl = new Length(randomLength.AsValueString(), BradeLia.Maths.Units.LengthUnits.FractionalFootInches);
                        length += randomDbl.Value;
                    }
                }
                // The null-conditional skips elements that lack the length property, and the same
                // applies to weight below.
                PropDefs.BIMPro.m_length.GetProperty(e)?.WriteValue(length);

                var weight = e.GetWeight();
                PropDefs.BIMPro.m_weight.GetProperty(e)?.WriteValue(weight);
            }
        }

        private static bool ShouldAddRandomToLength(Element element)
        {
            // A null read from a missing property converts to false, so such elements never get
            // the random length added.
            return Convert.ToBoolean(PropDefs.BIMPro.m_add_random_to_length.GetProperty(element)?.ReadValue());
        }
    }
}

/*
 * Finds the FormType for a Revit family and type for the Evolve set of definitions. A static
 * table, keyed by RevitPartType, is built on the first call, and each definition in it is stamped
 * with the part type it is filed under. Each call checks a shared list of ignored names first. It
 * looks in the part type's list only when that check finds nothing. In each stage the first
 * definition whose IsEquivalentTo accepts the joined name, connector count and part type decides
 * the result.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Common.Enumerations;

namespace Elements
{
    public static partial class FormTypes
    {
        private static FormType GetFormTypeEvolve(string familyName, string typeName, int connectorCount, RevitPartType revitPartType)
        {
            // The table is built only while the static field is null, so later calls reuse the
            // same dictionary and definition objects.
            if (_evolveRevitPartTypeFormTypeDefinitions == null)
            {
                // Only RevitPartType.Undefined has an entry, so for any other part type the second
                // stage finds nothing.
                _evolveRevitPartTypeFormTypeDefinitions = new Dictionary<RevitPartType, List<FormTypeDefinition>>
                {
                    {
                        RevitPartType.Undefined, new List<FormTypeDefinition>()
                        {
                            new FormTypeDefinition()
                            {
                                FormType = FormType.Bend3PointSaddle,
                                Names = new List<string>()
                                {
                                    "eE_CN_3Point_Saddle"
                                }
                            },
                            new FormTypeDefinition()
                            {
                                FormType = FormType.Bend4PointSaddle,
                                Names = new List<string>()
                                {
                                    "eE_CN_4Point_Saddle"
                                }
                            },
                            new FormTypeDefinition()
                            {
                                FormType = FormType.BendKick90,
                                Names = new List<string>()
                                {
                                    "eE_CN_Kick_90"
                                }
                            },
                            new FormTypeDefinition()
                            {
                                FormType = FormType.BendOffset,
                                Names = new List<string>()
                                {
                                    "eE_CN_Offset"
                                }
                            },
                            new FormTypeDefinition()
                            {
                                FormType = FormType.BendStub90,
                                Names = new List<string>()
                                {
                                    "eE_CN_Stub_90"
                                }
                            }
                        }
                    }
                };
                // Copying each key onto its definitions means the definition literals above never
                // repeat the part type themselves.
                foreach (var partTypeEntry in _evolveRevitPartTypeFormTypeDefinitions)
                {
                    foreach (var definition in partTypeEntry.Value)
                    {
                        definition.RevitPartType = partTypeEntry.Key;
                    }
                }
            }

            // This list is rebuilt on every call, unlike the cached table, and it is consulted
            // before the part-type stage.
            var sharedFormTypeDefinitions = new List<FormTypeDefinition>()
            {
                new FormTypeDefinition()
                {
                    FormType = FormType.Ignore,
                    Names = new List<string>()
                    {
                        "FabPro_ReferencePoint",
                        "FabPro_SpoolId",
                        "FabPro_DistanceToGrid",
                        "FabPro_RollingOffsetBox",
                        "FabPro_FieldPoint",
                        "FabPro_Attachment"
                    }
                }
            };

            //Shared
            var formType = FormType.None;
            // formType is still None at this point, so this stage always runs.
            if (formType == FormType.None)
            {
                // Family and type are joined with ": ", so family "A" and type "B" are matched as
                // "A: B".
                var match = sharedFormTypeDefinitions.FirstOrDefault(p => p.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType));
                if (match != null)
                {
                    formType = match.FormType;
                }
            }

            //RevitPartType
            if (formType == FormType.None)
            {
                // The ContainsKey guard turns a part type with no entry into a null match instead
                // of a KeyNotFoundException from the indexer.
                var match = !_evolveRevitPartTypeFormTypeDefinitions.ContainsKey(revitPartType) ? null : _evolveRevitPartTypeFormTypeDefinitions[revitPartType].FirstOrDefault(p => p.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType));
                if (match != null)
                {
                    formType = match.FormType;
                }
            }

            // FormType.None comes back when neither stage matched.
            return formType;
        }
    }
}

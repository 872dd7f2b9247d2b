using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using BradeLia.Data;
using ObroLix.HELPERS;
using ObroLix.ProjectManagement;
using ObroLix.Spools.Views;
using Tags.Model;
using ViewFrames_Revit.Sheets;
using Xunit;
using ZalraVel.Data;

namespace BIMPro.Tests.Sheets
{
    // Spool sheet node tag numbering: cuts, materials and hangers share one running number, joints
    // keep theirs in the joint tag of their joint data element.
    public class SpoolSheetNumberingTests
    {
        private readonly Document doc = new Document("Spool numbering.rvt");

        // A part of the spool read from the model (the joint data tests' parts too). Building one from the
        // model classifies it with the form type settings of the started plug-in, so the test gives it its
        // element directly.
        internal class Part : BIMProElement_Revit
        {
            internal Part(Element element) : base(element.Id.ToString(), element.UniqueId, element.AssemblyInstanceId.ToString())
            {
                typeof(BIMProElement_Revit).GetProperty(nameof(Element)).SetValue(this, element);
            }
        }

        // A part of the spool; it carries the tag number and joint tag parameters when asked.
        private BIMProElement_Revit part(bool withTagParameters)
        {
            var element = doc.AddElement(new FamilyInstance());
            if (withTagParameters)
            {
                element.AddParameter(new Parameter(new ExternalDefinition { Name = KeyDefs.BIMPro.FpTagNumber.ParameterName, GUID = KeyDefs.BIMPro.FpTagNumber.GUID }, StorageType.String));
                element.AddParameter(new Parameter(new ExternalDefinition { Name = KeyDefs.BIMPro.FpJointTag.ParameterName, GUID = KeyDefs.BIMPro.FpJointTag.GUID }, StorageType.String));
            }
            return new Part(element);
        }

        private static string tag(BIMProElement_Revit element, KeyDefinition_SharedParam_BIMPro key) => element.Element.get_Parameter(key.GUID)?.AsString();

        [Fact]
        public void AnExistingPartWithoutATagParameterDoesNotStopTheNumbering()
        {
            var existingHanger = new FabProObject_Revit { ObjectType = ObjectType.Hanger, BimProElement = part(false) };
            var existingJoint = new FabProObject_Revit { ObjectType = ObjectType.Joint, BimProElement = part(false), JointDataElement = part(false) };
            var hanger = part(true);
            var added = new FabProObject_Revit { ObjectType = ObjectType.Hanger, BimProElement = hanger };

            SpoolSheet.SetNodeTagNumbers(new List<FabProObject> { existingHanger, existingJoint }, new List<FabProObject> { added }, false, false, BomSortingOptions.Alphabetically,
                false, false, false, false, new SpoolSheetTagRule(), NumberingApproach.SetAllOnce);

            Assert.Equal("1", tag(hanger, KeyDefs.BIMPro.FpTagNumber));
        }

        [Fact]
        public void AJointIsNumberedWhenItsJointDataElementHasNoTagYet()
        {
            var jointData = part(true);
            var joint = new FabProObject_Revit { ObjectType = ObjectType.Joint, BimProElement = part(false), JointDataElement = jointData };

            SpoolSheet.SetNodeTagNumbers(new List<FabProObject>(), new List<FabProObject> { joint }, false, false, BomSortingOptions.Alphabetically,
                false, false, false, false, new SpoolSheetTagRule(), NumberingApproach.SetEmptyValuesOnly);

            Assert.Equal("1", tag(jointData, KeyDefs.BIMPro.FpJointTag));
        }

        [Fact]
        public void AlphabeticalJointTagsPastZReadBackAsTheNumbersTheyWereGiven()
        {
            var joints = Enumerable.Range(0, 4).Select(_ => new FabProObject_Revit { ObjectType = ObjectType.Joint }).ToList();

            joints.SetTagNumbers(true, 52);

            Assert.Equal(new[] { "AZ", "BA", "BB", "BC" }, joints.Select(j => j.TagNumber));
            // The next spool sheet continues from the tags it reads back.
            Assert.Equal(new[] { 52, 53, 54, 55 }, joints.Select(j => j.TagNumber.ConvertAlphaTagToNumber()));
        }
    }
}

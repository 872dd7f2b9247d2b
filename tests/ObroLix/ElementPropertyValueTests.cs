using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Common.Enumerations;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // The values the spool sheets write on each element (service name, centre), read from the model.
    public class ElementPropertyValueTests
    {
        // A flex pipe not yet in a system has no service name.
        [Fact]
        public void AnMepCurveOutsideASystemHasAnEmptyServiceName()
        {
            var document = new Document("Model.rvt");
            var flexPipe = document.AddElement(new FlexPipe());
            flexPipe.Category = document.GetCategory(new ElementId(BuiltInCategory.OST_FlexPipeCurves));
            flexPipe.ConnectorManager.Connectors.Insert(new Connector(flexPipe.ConnectorManager, 0) { Origin = XYZ.Zero, Radius = 0.1, Domain = Domain.DomainPiping });

            Assert.Equal(string.Empty, flexPipe.GetServiceName());
        }

        // Without end faces at its connectors a fabrication fitting has no centre.
        [Fact]
        public void AFabricationFittingWithoutEndFacesHasNoCentre()
        {
            var document = new Document("Model.rvt");
            var tee = document.AddElement(new FabricationPart());

            Assert.Null(tee.GetCenter(FormType.Tee));
        }
    }
}

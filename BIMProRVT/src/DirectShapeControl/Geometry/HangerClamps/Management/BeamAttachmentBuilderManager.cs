/*
 * Holds one lazily created manager over every IClampBuilder exported to the shared composition
 * container and looks builders up by name through the base HangerClampManager.
 */
using System.Linq;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.HangerClamps;
using DirectShapeControl.Model.HangerClamps.Management;

namespace DirectShapeControl.Geometry.HangerClamps.Management
{
    public class BeamAttachmentBuilderManager : HangerClampManager
    {    
        private static BeamAttachmentBuilderManager _instance;

        private BeamAttachmentBuilderManager(System.Collections.Generic.IEnumerable<BeamAttachment> beamAttachments) : base(beamAttachments)
        {
        }

        public IClampBuilder GetHangerClampGeometryByName(string name)
        {
            return GetHangerClampByName(name) as IClampBuilder;
        }

        public static BeamAttachmentBuilderManager GetInstance()
        {
            if (_instance == null)
            {
                // Each export must also be a BeamAttachment or Cast throws; the list is taken
                // once, so exports added later are not seen.
                _instance = new BeamAttachmentBuilderManager(Composition.CompositionContainer.GetExportedValues<IClampBuilder>().Cast<BeamAttachment>().ToList());
            }

            return _instance;
        }
    }
}

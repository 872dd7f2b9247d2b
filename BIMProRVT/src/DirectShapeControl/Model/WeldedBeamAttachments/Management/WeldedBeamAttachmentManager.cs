/*
 * Keeps the welded beam attachments exported by the composition container in one lazily built
 * manager and looks them up by name, returning either the attachment or its description.
 */
using DirectShapeControl.Model.Composition;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Model.WeldedBeamAttachments.Management
{
    public class WeldedBeamAttachmentManager
    {
        private static WeldedBeamAttachmentManager _instance;
        public IEnumerable<WeldedBeamAttachment> WeldedBeamAttachments { get; }
        protected WeldedBeamAttachmentManager(IEnumerable<WeldedBeamAttachment> weldedBeamAttachments)
        {
            WeldedBeamAttachments = weldedBeamAttachments;
        }

        public WeldedBeamAttachment GetHangerWeldedBeamAttachmentByName(string name)
        {
            // string.Equals compares ordinally and case-sensitively; with duplicate names the
            // first in the list wins, and no match returns null.
            return WeldedBeamAttachments.FirstOrDefault(a => a.Name.Equals(name));
        }

        public string GetWeldedBeamAttachmentDescriptionByName(string name)
        {
            // With no matching name the lookup returns null, so reading Description throws
            // NullReferenceException.
            return GetHangerWeldedBeamAttachmentByName(name).Description;
        }

        public static WeldedBeamAttachmentManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new WeldedBeamAttachmentManager(Composition.Composition.CompositionContainer.GetExportedValues<WeldedBeamAttachment>().ToList());
            }
            return _instance;
        }
    }
}

/*
 * Holds the beam attachments exported to the shared container and answers lookups by rod-top kind
 * or by name. GetInstance builds the single instance lazily on its first call and copies the
 * exports into a list, so the container is queried once. Every later call returns that same
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.HangerClamps;
using DirectShapeModel.Enums;

namespace DirectShapeControl.Model.HangerClamps.Management
{
    public class HangerClampManager
    {
        private static HangerClampManager _instance;

        public IEnumerable<BeamAttachment> BeamAttachments { get; }

        protected HangerClampManager(IEnumerable<BeamAttachment> beamAttachments)
        {
            BeamAttachments = beamAttachments;
        }

        public string GetName(RodTopHardware rodTopHardware)
        {
            return GetAttachment(rodTopHardware)?.Name;
        }

        public string GetDescription(RodTopHardware rodTopHardware)
        {
            return GetAttachment(rodTopHardware)?.Description;
        }

        public BeamAttachment GetHangerClampByName(string name)
        {
            return BeamAttachments.FirstOrDefault(a => a.Name.Equals(name));
        }

        /// <summary>
        /// True for an attachment of any kind with this exact, case-sensitive name, not only for
        /// clamp types.
        /// </summary>
        public bool IsClamp(string name)
        {
            return BeamAttachments.Any(a => a.Name.Equals(name));
        }

        /// <summary>
        /// Returns null when no attachment has that kind. With several of one kind, the first in
        /// the exported list is used, and GetName and GetDescription then return null as well.
        /// </summary>
        private BeamAttachment GetAttachment(RodTopHardware rodTopHardware)
        {
            return BeamAttachments.FirstOrDefault(a => a.RodTopHardware.Equals(rodTopHardware));
        }

        public static HangerClampManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new HangerClampManager(Composition.Composition.CompositionContainer.GetExportedValues<BeamAttachment>().ToList());
            }

            return _instance;
        }
    }
}

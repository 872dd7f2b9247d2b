/*
 * Base type for beam attachments. Each subclass supplies its RodTopHardware kind, which
 * HangerClampManager matches on, plus a name and a description that are set once.
 */
using System.ComponentModel.Composition;
using BradeLia.Maths.Units;
using DirectShapeModel.Enums;
using static DirectShapeControl.Static.Constants.Anchors;
using BradeLia.Net.Extensions.Primitives;

namespace DirectShapeControl.Model.HangerClamps
{
    public abstract class BeamAttachment
    {
        public abstract RodTopHardware RodTopHardware { get; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        protected BeamAttachment(string name, string description)
        {
            Name = name;
            Description = description;
        }
    }
}

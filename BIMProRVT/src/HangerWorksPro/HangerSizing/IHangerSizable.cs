/*
 * A hanger with a starting position that can be sized from a span length and cut, support and
 * global settings, and re-centred on a new origin.
 */
using HangerWorksPro.Settings;
using BradeLia.Maths.Units;
using System.Numerics;

namespace HangerWorksPro.HangerSizing
{
    interface IHangerSizable
    {
        Vector3 StartingPosition { get; }
        void SetAttachmentSize(Length elementSpanLength, RackHangerCuts_Settings cutSettings, HangerSupport_Settings supportSettings, GlobalSettings globalSettings);
        void ReCenterHanger(Vector3 newOrigin);
    }
}

using System;

// Revit has a number of enums, sufficiently named 'PartType', but having different values.
// Profile via: ElementType.Family.FamilyPlacementType  ...not ElementType.PartType
namespace BradeLia.Common.Enumerations
{
    // CAUTION: Synchronise with      -->     Autodesk.Revit.DB.Electrical.PartType
    public enum RevitPartType /* Autodesk DB Electrical Part Type */
    {
        /// <summary>
        /// Values must match the Revit electrical PartType numbers, not their order in this list.
        /// </summary>
        Undefined = -1,
        Normal = 0,
        DuctMounted = 1,
        JunctionBox = 2,
        AttachesTo = 3,
        BreaksInto = 4,
        Elbow = 5,
        /// <summary>
        /// 7 is listed before Tee = 6; the numbers count, not the declaration order.
        /// </summary>
        Transition = 7,
        Tee = 6,
        Cross = 8,
        Cap = 9,
        TapPerpendicular = 10,
        TapAdjustable = 11,
        Offset = 12,
        Union = 13,
        PanelBoard = 14,
        Transformer = 15,
        SwitchBoard = 16,
        OtherPanel = 17,
        EquipmentSwitch = 18,
        Switch = 19,
        ValveBreaksInto = 20,
        SpudPerpendicular = 21,
        SpudAdjustable = 22,
        Damper = 23,
        Wye = 24,
        LateralTee = 25,
        LateralCross = 26,
        Pants = 27,
        MultiPort = 28,
        ValveNormal = 29,
        JunctionBoxTee = 30,
        JunctionBoxCross = 31,
        PipeFlange = 32,
        JunctionBoxElbow = 33,
        ChannelCableTrayElbow = 34,
        ChannelCableTrayVerticalElbow = 35,
        ChannelCableTrayCross = 36,
        ChannelCableTrayTee = 37,
        ChannelCableTrayTransition = 38,
        ChannelCableTrayUnion = 39,
        ChannelCableTrayOffset = 40,
        ChannelCableTrayMultiPort = 41,
        LadderCableTrayElbow = 42,
        LadderCableTrayVerticalElbow = 43,
        LadderCableTrayCross = 44,
        LadderCableTrayTee = 45,
        LadderCableTrayTransition = 46,
        LadderCableTrayUnion = 47,
        LadderCableTrayOffset = 48,
        LadderCableTrayMultiPort = 49,
        InlineSensor = 50,
        Sensor = 51,
        EndCap = 52,
        HandrailBracketHardware = 53,
        PanelBracketHardware = 54,
        TerminationHardware = 55,
        Rails = 56,
        Handrails = 57,
        TopRails = 58,
        PipeMechanicalCoupling = 59
    }
}

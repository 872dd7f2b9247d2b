using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Fab.Authentication;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Revit.SharedParameters;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Windows.Media.Animation;

namespace BradeLia.Revit.FabricationParts
{
    /// <summary>
    /// Enum extracted from private Autodesk FabricationPart property.
    /// </summary>
    internal enum FpFabricationPartType
    {
        /// <summary>
        /// Returned when the part type cannot be read.
        /// </summary>
        Invalid = -1,
        Pipe = 1, // 0x00000001
        Elbow = 2,
        Elbow_45 = 3,
        Elbow_90 = 4,
        Tee = 5,
        Tee_Reducing = 6,
        Flange = 7,
        Coupling = 8,
        Thread_O_Let = 9,
        Weld_O_Let = 10, // 0x0000000A
        Saddle = 11, // 0x0000000B
        Strainer = 12, // 0x0000000C
        FDC = 13, // 0x0000000D
        Cross = 14, // 0x0000000E
        Pump = 15, // 0x0000000F
        Gauge = 16, // 0x00000010
        Hose = 17, // 0x00000011
        Hydrant = 18, // 0x00000012
        Meter = 19, // 0x00000013
        Valve = 20, // 0x00000014
        Valve_Ball = 21, // 0x00000015
        Valve_Butterfly = 22, // 0x00000016
        Valve_Check = 23, // 0x00000017
        Valve_Choke = 24, // 0x00000018
        Valve_Clapper = 25, // 0x00000019
        Valve_Diaphragm = 26, // 0x0000001A
        Valve_Disc = 27, // 0x0000001B
        Valve_Gate = 28, // 0x0000001C
        Valve_Globe = 29, // 0x0000001D
        Valve_Knife = 30, // 0x0000001E
        Valve_Needle = 31, // 0x0000001F
        Valve_Plug = 32, // 0x00000020
        Valve_Pinch = 33, // 0x00000021
        Valve_Piston = 34, // 0x00000022
        Valve_Poppet = 35, // 0x00000023
        Valve_Spool = 36, // 0x00000024
        Valve_Thermal_Expansion = 37, // 0x00000025
        Valve_Pressure_Reducing = 38, // 0x00000026
    }
}

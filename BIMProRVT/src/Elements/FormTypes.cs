/*
 * Classifies one part from the SysQue catalogue as a FormType. GetFormType calls it for
 * SysQueFamily elements, and also tries it first for families with no catalogue tag. On its first
 * call it fills the static field _sysqueRevitPartTypeFormTypeDefinitions, which is declared in the
 * other part of this partial class, with ordered definition lists keyed by RevitPartType, and then
 * sets each definition's part type to its key. On every call it builds local ignore, accessory and
 * hanger definitions and passes the same joined name, connector count and part type to each of
 * them, then to the table. FormTypeDefinition.IsEquivalentTo decides every match; this code
 * decides only the order in which they are tried.
 */
using BradeLia.Common.Enumerations;
using System.Linq;
using System.Collections.Generic;

namespace Elements
{
    public static partial class FormTypes
    {


        /// <summary>
        /// Maps one part to a form type from its family name, type name, connector count and part
        /// category. Four stages run in a fixed order: ignore names, accessory names, hanger names,
        /// then the table keyed by part category. The first stage that finds a match decides the
        /// result, so a later stage never overrides an earlier one. The result is FormType.Ignore
        /// for parts caught by the ignore names and FormType.None when no stage matches.
        /// </summary>
        private static FormType GetFormTypeSysQue(string familyName, string typeName, int connectorCount, RevitPartType revitPartType)
        {
            // The table is built on the first call and kept in the static field. Later calls reuse
            // the same definition objects rather than building new ones.
            if (_sysqueRevitPartTypeFormTypeDefinitions == null)
            {
                // Each braced key and list pair goes through Dictionary.Add, so a key written
                // twice would throw ArgumentException during the build. The field is assigned only
                // after the whole initializer has finished, so a throw would leave it null, and
                // the next call would start the build again. Within each list, order decides
                // precedence at the table stage. For example, in the Flange list the ButtWeld
                // entry also lists "flange", but a name that both it and the earlier Flange entry
                // accept resolves to Flange.
                _sysqueRevitPartTypeFormTypeDefinitions = new Dictionary<RevitPartType, List<FormTypeDefinition>>
                {
                    {
                        RevitPartType.EndCap,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.BlindFlange, Names = new List<string>{ "blind flange", "flange - blind" } },
                            new FormTypeDefinition{ FormType = FormType.Cap, Names = new List<string>{ "cap" } },
                            new FormTypeDefinition{ FormType = FormType.Plug, Names = new List<string>{ "plug" } },
                            new FormTypeDefinition{ FormType = FormType.StubEnd, Names = new List<string>{ "stub end" } }
                        }
                    },
                    {
                        RevitPartType.Cross,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Cross}
                        }
                    },
                    {
                        RevitPartType.Elbow,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Elbow}
                        }
                    },
                    {
                        RevitPartType.DuctCurve,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Accessory}
                        }
                    },
                    {
                        RevitPartType.Offset,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Offset}
                        }
                    },
                    {
                        RevitPartType.Pipe,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Tee}
                        }
                    },
                    {
                        RevitPartType.Reducer,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.ReducerConcentric},
                            new FormTypeDefinition{ FormType = FormType.Elbow}
                        }
                    },
                    {
                        RevitPartType.Union,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Cross, 
                                                    RevitPartType = RevitPartType.Cross, 
                                                    Names = new List<string> { "cross", 
                                                                               "double fixture tee",
                                                                               "double sanitary tee",
                                                                               "double-sanitary-tee",
                                                                               "double combination",
                                                                               "double fixture",
                                                                               "dbl fixture",
                                                                               "figure one",
                                                                               "double ty"} },
                            new FormTypeDefinition{ FormType = FormType.Union},
                        }
                    },
                    {
                        RevitPartType.VAVTerminal,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Damper},
                        }
                    },
                    {
                        RevitPartType.Transition,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Elbow,  ConnectorCount = 2, Names = new List<string> { "bend", "elbow", "ell", "sweep", "dlfl" }},
                            new FormTypeDefinition{ FormType = FormType.Wye,    ConnectorCount = 3, Names = new List<string> { "bend", "elbow", "ell", "sweep" , "dlfl" }},
                            new FormTypeDefinition{ FormType = FormType.Flange, Names = new List<string> { "flange", "flg", "welding ferrule" } },
                            new FormTypeDefinition{ FormType = FormType.Threadolet, Names = new List<string> { "thread-o-let" } },
                            new FormTypeDefinition{ FormType = FormType.PulledTee, Names = new List<string> { "pulled tee" } }
                        }
                    },
                    {
                        RevitPartType.HardQDuctSeal,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Cap}
                        }
                    },
                    {
                        RevitPartType.MechanicalEquipment,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Equipment}
                        }
                    },
                    {
                        RevitPartType.PipeAccessory,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Accessory}
                        }
                    },
                    {
                        RevitPartType.PipeCurve,
                        new List<FormTypeDefinition>
                        {
                           new FormTypeDefinition{ FormType = FormType.Accessory}
                        }
                    },
                    {
                        RevitPartType.PipeFitting,
                        new List<FormTypeDefinition>
                        {
                           new FormTypeDefinition{ FormType = FormType.Accessory}
                        }
                    },
                    {
                        RevitPartType.Tee,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Elbow,      ConnectorCount = 2},
                            new FormTypeDefinition{ FormType = FormType.Tee,        ConnectorCount = 3},
                            new FormTypeDefinition{ FormType = FormType.Cross,      ConnectorCount = 4}
                        }
                    },
                    {
                        RevitPartType.Cast,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Cross}
                        }
                    },
                    {
                        RevitPartType.Cast_2,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Elbow}
                        }
                    },
                    {
                        RevitPartType.Cast_4,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Tee}
                        }
                    },
                    {
                        RevitPartType.Curved_Elbow,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Cross}
                        }
                    },
                    {
                        RevitPartType.Curved_Elbow_2,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Elbow}
                        }
                    },
                    {
                        RevitPartType.Gasket,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Accessory}
                        }
                    },
                    {
                        RevitPartType.Jumpover_Fitting,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Offset}
                        }
                    },
                    {
                        RevitPartType.Jumpover_Transition,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Tee}
                        }
                    },
                    {
                        RevitPartType.Jumpover_Transition_2,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.ReducerConcentric},
                            new FormTypeDefinition{ FormType = FormType.Union}
                        }
                    },
                    {
                        RevitPartType.Jumpover_Transition_3,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Elbow}
                        }
                    },
                    {
                        RevitPartType.Jumpover_Transition_4,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Cross}
                        }
                    },
                    {
                        RevitPartType.Jumpover_Transition_5,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Tee}
                        }
                    },
                    {
                        RevitPartType.Return_fitting,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.BoltSet, Names = new List<string> { "flange set" } },
                            new FormTypeDefinition{ FormType = FormType.Flange, Names = new List<string> { "flange", "flg", "welding ferrule" } },
                            new FormTypeDefinition{ FormType = FormType.Coupling, Names = new List<string> { 
                                                                                                                "expansion",
                                                                                                                "dielectric transition", 
                                                                                                                "coupling" } },
                            new FormTypeDefinition{ FormType = FormType.Adapter, Names = new List<string> { "adapter" } },
                            new FormTypeDefinition{ FormType = FormType.Union, Names = new List<string> { "union" } },
                            new FormTypeDefinition{ FormType = FormType.ReturnBend, Names = new List<string> { "return" } },
                            new FormTypeDefinition{ FormType = FormType.ShopWeld, Names = new List<string> { "weld", "Shop Weld" } },
                            new FormTypeDefinition{ FormType = FormType.Joint, Names = new List<string> { "non-connector", "engagementfix"} },
                            new FormTypeDefinition{ FormType = FormType.Elbow, ConnectorCount = 2, Names = new List<string> { "bend", "elbow", "ell", "sweep", "dlfl" } },
                            new FormTypeDefinition{ FormType = FormType.Wye,   ConnectorCount = 3, Names = new List<string> { "bend", "elbow", "ell", "sweep", "dlfl" } },
                            new FormTypeDefinition{ FormType = FormType.Accessory, RevitPartType = RevitPartType.MultiPort, 
                                                    Names = new List<string> { 
                                                    "steam trap", "carrier", "air separator",
                                                    "vacuum breaker", "meter", "petes plug", "pressure snubber", "thermowell", "accessory"} },
                        }
                    },
                    {
                        RevitPartType.Iron,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Accessory}
                        }
                    },
                    {
                        RevitPartType.Clamp,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Offset}
                        }
                    },
                    {
                        RevitPartType.FilterGlue,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Accessory}
                        }
                    },
                    {
                        RevitPartType.InsertSaddle,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Accessory}
                        }
                    },
                    {
                        RevitPartType.SaddleConnector,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Accessory}
                        }
                    },
                    {
                        RevitPartType.MultipleSupport,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Breeches}
                        }
                    },
                    {
                        RevitPartType.Flange,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Flange, Names = new List<string> { "flange", "flg", "welding ferrule" } },
                            new FormTypeDefinition{ FormType = FormType.Joint, Names = new List<string> { "weld gap"} },
                            new FormTypeDefinition{ FormType = FormType.Coupling, Names = new List<string> { "coupling" } },
                            new FormTypeDefinition{ FormType = FormType.Adapter, Names = new List<string> { "adapter" } },
                            new FormTypeDefinition{ FormType = FormType.Joint, Names = new List<string> { "engagementfix"} },
                            new FormTypeDefinition{ FormType = FormType.ButtWeld, Names = new List<string> { "buttweld", "flange"} },
                            new FormTypeDefinition{ FormType = FormType.Flange},
                            new FormTypeDefinition{ FormType = FormType.Coupling},
                        }
                    },
                    {
                        RevitPartType.SupportClamp,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Accessory}
                        }
                    },
                    {
                        RevitPartType.Heatfuser,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Accessory}
                        }
                    },
                    {
                        RevitPartType.Outlet,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Sockolet, Names = new List<string> { "sockolet" } },
                            new FormTypeDefinition{ FormType = FormType.FishMouth, Names = new List<string> { "fishmou" } },
                            new FormTypeDefinition{ FormType = FormType.Outlet, Names = new List<string> { "outlet" } },
                            new FormTypeDefinition{ FormType = FormType.PulledTee, Names = new List<string> { "pulled tee" } },
                            new FormTypeDefinition{ FormType = FormType.Threadolet, Names = new List<string> { "threadolet", "thread-o-let", "thread o-let", "tol" } },
                            new FormTypeDefinition{ FormType = FormType.Weldolet, Names = new List<string> { "weldolet", "weld-o-let", "weld o-let", "wol" } },
                            new FormTypeDefinition{ FormType = FormType.Anvilet, Names = new List<string> { "anvilet" } },
                            new FormTypeDefinition{ FormType = FormType.OLet},
                        }
                    },
                    {
                        RevitPartType.Vent,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Anvilet, Names = new List<string> { "anvilet" } },
                            new FormTypeDefinition{ FormType = FormType.Sockolet, Names = new List<string> { "sockolet" } },
                            new FormTypeDefinition{ FormType = FormType.Outlet, Names = new List<string> { "outlet" } },
                            new FormTypeDefinition{ FormType = FormType.PulledTee, Names = new List<string> { "pulled tee" } },
                            new FormTypeDefinition{ FormType = FormType.Threadolet, Names = new List<string> { "threadolet", "thread-o-let", "thread o-let", "tol" } },
                            new FormTypeDefinition{ FormType = FormType.Weldolet, Names = new List<string> { "weldolet", "weld-o-let", "weld o-let", "wol" } },
                            new FormTypeDefinition{ FormType = FormType.OLet},
                        }
                    },
                    {
                        RevitPartType.PipeSegment,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Accessory}
                        }
                    },
                    {
                        RevitPartType.TextNote,
                        new List<FormTypeDefinition>
                        {
                           new FormTypeDefinition{ FormType = FormType.Accessory}
                        }
                    },
                    {
                        RevitPartType.TapPerpendicular,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Tap}
                        }
                    },
                    {
                        RevitPartType.TapAdjustable,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Tap}
                        }
                    },

                    {
                        RevitPartType.Wye,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Wye, Names = new List<string> { "wye", "lateral", "sanitary" }, ConnectorCount = 3 },
                            new FormTypeDefinition{ FormType = FormType.Outlet, Names = new List<string> { "outlet" }, ConnectorCount = 2 },
                            new FormTypeDefinition{ FormType = FormType.Tee }
                        }
                    },
                    {
                        RevitPartType.Sleeve,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Accessory}
                        }
                    },
                    {
                        RevitPartType.Insulation,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Accessory}
                        }
                    },
                    {
                        RevitPartType.Hanger,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Accessory}
                        }
                    },
                    {
                        RevitPartType.Coupling,
                        new List<FormTypeDefinition>()
                        {
                            new FormTypeDefinition{ FormType = FormType.Transition, Names = new List<string>{ "transition" }},
                            new FormTypeDefinition{ FormType = FormType.ReducerEccentric, Names = new List<string>{ "eccentric", "ecc red", "ecc" }},
                            new FormTypeDefinition{ FormType = FormType.ReducerConcentric, Names = new List<string>{ "reduc", "increaser", "cone", "bellmouth", "taper", "eschuteon" }},
                            new FormTypeDefinition{ FormType = FormType.Coupling, RevitPartType = RevitPartType.Transition, 
                                                    Names = new List<string>{ "coupling", 
                                                                              "coupler", 
                                                                              "cplg", 
                                                                              "clamp", 
                                                                              "gland", 
                                                                              "expansion", 
                                                                              "quickvic", 
                                                                              "quick rigid", 
                                                                              "transition", 
                                                                              "marvel ring", 
                                                                              "nip gxt", 
                                                                              "transition band",
                                                                              "hose barb", 
                                                                              "extension",
                                                                              "distributor end",
                                                                              "hose bibb",
                                                                              "cover ring",
                                                                              "band",
                                                                              "hub fitting" } },
                            new FormTypeDefinition{ FormType = FormType.Bushing, Names = new List<string>{ "bushing" }},
                            new FormTypeDefinition{ FormType = FormType.Coupling, RevitPartType = RevitPartType.Union, Names = new List<string>{ 	
                                                                                                                                                             "coupling", 
                                                                                                                                                             "coupler",
                                                                                                                                                             "cplg", 
                                                                                                                                                             "clamp", 
                                                                                                                                                             "gland", 
                                                                                                                                                             "expansion", 
                                                                                                                                                             "quickvic", 
                                                                                                                                                             "quick rigid",
                                                                                                                                                             "transition", 
                                                                                                                                                             "marvel ring", 
                                                                                                                                                             "nip gxt", 
                                                                                                                                                             "transition band",
                                                                                                                                                             "hose barb",
                                                                                                                                                             "extension",
                                                                                                                                                             "distributor end",
                                                                                                                                                             "hose bibb",
                                                                                                                                                             "cover ring",
                                                                                                                                                             "band",
                                                                                                                                                             "hub fitting"} },
                            new FormTypeDefinition{ FormType = FormType.Adapter, Names = new List<string>{ "adapter" }},
                            new FormTypeDefinition{ FormType = FormType.Union, Names = new List<string>{ "union" }},
                            new FormTypeDefinition{ FormType = FormType.Nipple, Names = new List<string>{ "nipple", "pup", "waterway" }},
                            new FormTypeDefinition{ FormType = FormType.ButtWeld, Names = new List<string>{ "butt weld" }},
                            new FormTypeDefinition{ FormType = FormType.FieldWeld, Names = new List<string>{ "field weld" }},
                            new FormTypeDefinition{ FormType = FormType.ShopWeld, Names = new List<string>{ "shop weld" }},
                            new FormTypeDefinition{ FormType = FormType.OrbitalWeld, Names = new List<string>{ "orbital weld" }},
                            new FormTypeDefinition{ FormType = FormType.SocketWeld, Names = new List<string>{ "socket weld" }},
                            new FormTypeDefinition{ FormType = FormType.MigWeld, Names = new List<string>{ "mig weld" }},
                            new FormTypeDefinition{ FormType = FormType.Braze, Names = new List<string>{ "braze" }},
                            new FormTypeDefinition{ FormType = FormType.BoltSet, Names = new List<string>{ "bolt set" }},
                            new FormTypeDefinition{ FormType = FormType.ScrewSet, Names = new List<string>{ "screw set" }},
                            new FormTypeDefinition{ FormType = FormType.Solder, Names = new List<string>{ "solder" }},
                            new FormTypeDefinition{ FormType = FormType.Thread, Names = new List<string>{ "thread" }},
                            new FormTypeDefinition{ FormType = FormType.Bushing, Names = new List<string>{ "bushing" }},
                            new FormTypeDefinition{ FormType = FormType.Solvent, Names = new List<string>{ "solvent" }},
                            new FormTypeDefinition{ FormType = FormType.Flange, Names = new List<string> { "flange", "flg", "welding ferrule" } },
                            new FormTypeDefinition{ FormType = FormType.Joint, Names = new List<string> { "joint", "weld" } }
                        }
                    },
                    {
                        RevitPartType.Undefined,
                        new List<FormTypeDefinition>()
                        {
                            new FormTypeDefinition{ FormType = FormType.Accessory, Names = new List<string>{ "air separator", "steam trap", "thermometer", "thermowell" }},
                            new FormTypeDefinition{ FormType = FormType.BoltSet, Names = new List<string>{ "bolt set" }},
                            new FormTypeDefinition{ FormType = FormType.Gauge, Names = new List<string>{ "gauge", "guage" }},
                            new FormTypeDefinition{ FormType = FormType.Strainer, Names = new List<string>{ "strainer" }},
                            new FormTypeDefinition{ FormType = FormType.Valve, Names = new List<string>{ "valve", "vlv" }}
                        }
                    },
                    {
                        RevitPartType.Adapter,
                        new List<FormTypeDefinition>()
                        {
                            new FormTypeDefinition{ FormType = FormType.Transition, Names = new List<string>{ "transition" }},
                            new FormTypeDefinition{ FormType = FormType.ReducerEccentric, Names = new List<string>{ "eccentric", "ecc red", "ecc" }},
                            new FormTypeDefinition{ FormType = FormType.ReducerConcentric, Names = new List<string>{ "reduc", "increaser", "cone", "bellmouth", "taper", "eschuteon" }},
                            new FormTypeDefinition{ FormType = FormType.Coupling, RevitPartType = RevitPartType.Transition, 
                                                    Names = new List<string>{ 	
                                                        "coupling",
                                                        "coupler",
                                                        "cplg",
                                                        "clamp",
                                                        "gland",
                                                        "expansion",
                                                        "quickvic",
                                                        "quick rigid",
                                                        "transition",
                                                        "marvel ring",
                                                        "nip gxt",
                                                        "transition band",
                                                        "hose barb",
                                                        "extension",
                                                        "distributor end",
                                                        "hose bibb",
                                                        "cover ring",
                                                        "band",
                                                        "hub fitting"} },
                            new FormTypeDefinition{ FormType = FormType.Bushing, Names = new List<string>{ "bushing" }},
                            new FormTypeDefinition{ FormType = FormType.Coupling, RevitPartType = RevitPartType.Union, Names = new List<string>{ 	
                                                                                                                                                             "coupling", 
                                                                                                                                                             "coupler",
                                                                                                                                                             "cplg", 
                                                                                                                                                             "clamp", 
                                                                                                                                                             "gland", 
                                                                                                                                                             "expansion", 
                                                                                                                                                             "quickvic", 
                                                                                                                                                             "quick rigid",
                                                                                                                                                             "transition", 
                                                                                                                                                             "marvel ring", 
                                                                                                                                                             "nip gxt", 
                                                                                                                                                             "transition band",
                                                                                                                                                             "hose barb",
                                                                                                                                                             "extension",
                                                                                                                                                             "distributor end",
                                                                                                                                                             "hose bibb",
                                                                                                                                                             "cover ring",
                                                                                                                                                             "band",
                                                                                                                                                             "hub fitting"} },
                            new FormTypeDefinition{ FormType = FormType.Adapter, Names = new List<string>{ "adapter" }},
                            new FormTypeDefinition{ FormType = FormType.Union, Names = new List<string>{ "union" }},
                            new FormTypeDefinition{ FormType = FormType.Nipple, Names = new List<string>{ "nipple", "pup", "waterway" }},
                            new FormTypeDefinition{ FormType = FormType.ButtWeld, Names = new List<string>{ "butt weld" }},
                            new FormTypeDefinition{ FormType = FormType.FieldWeld, Names = new List<string>{ "field weld" }},
                            new FormTypeDefinition{ FormType = FormType.ShopWeld, Names = new List<string>{ "shop weld" }},
                            new FormTypeDefinition{ FormType = FormType.OrbitalWeld, Names = new List<string>{ "orbital weld" }},
                            new FormTypeDefinition{ FormType = FormType.SocketWeld, Names = new List<string>{ "socket weld" }},
                            new FormTypeDefinition{ FormType = FormType.MigWeld, Names = new List<string>{ "mig weld" }},
                            new FormTypeDefinition{ FormType = FormType.Braze, Names = new List<string>{ "braze" }},
                            new FormTypeDefinition{ FormType = FormType.BoltSet, Names = new List<string>{ "bolt set" }},
                            new FormTypeDefinition{ FormType = FormType.ScrewSet, Names = new List<string>{ "screw set" }},
                            new FormTypeDefinition{ FormType = FormType.Solder, Names = new List<string>{ "solder" }},
                            new FormTypeDefinition{ FormType = FormType.Thread, Names = new List<string>{ "thread" }},
                            new FormTypeDefinition{ FormType = FormType.Bushing, Names = new List<string>{ "bushing" }},
                            new FormTypeDefinition{ FormType = FormType.Solvent, Names = new List<string>{ "solvent" }},
                            new FormTypeDefinition{ FormType = FormType.Flange, Names = new List<string> { "flange", "flg", "welding ferrule" } },
                            new FormTypeDefinition{ FormType = FormType.Joint, Names = new List<string> { "joint", "weld" } }                        
                        }
                    },
                    {
                        RevitPartType.Valve,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Valve}
                        }
                    },
                    {
                        RevitPartType.ValveBreaksInto,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Valve}
                        }
                    },
                    {
                        RevitPartType.ValveAttachesTo,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition{ FormType = FormType.Valve}
                        }
                    }
                };

                // After the build, every definition's RevitPartType is set to the key it is stored
                // under. Any RevitPartType written in an initializer above is replaced by that
                // key. This covers Cross inside the Union list, MultiPort inside the
                // Return_fitting list, and Transition and Union inside the Coupling and Adapter
                // lists. Moving an entry to another list therefore changes its RevitPartType as
                // well.
                foreach (KeyValuePair<RevitPartType, List<FormTypeDefinition>> kvp in _sysqueRevitPartTypeFormTypeDefinitions)
                {
                    // Only a property of each stored definition is written here, never the
                    // dictionary or any of its lists, so looping over both at once remains valid.
                    // Only definitions stored in the table are changed. The local ignore,
                    // accessory and hanger definitions built below are never in the dictionary, so
                    // they keep whatever RevitPartType FormTypeDefinition gives them by default.
                    foreach (var ftd in kvp.Value)
                    {
                        // This runs only once, inside the null check. It writes to the objects
                        // held by the static table, so the value holds for every later call.
                        ftd.RevitPartType = kvp.Key;
                    }
                }
            }

            // Unlike the table, this list and the two definitions below are locals, built anew on
            // each call. The ignore stage runs before every other stage, so a part whose name it
            // accepts is reported as Ignore and is never classified further.
            List<FormTypeDefinition> FormTypeDefinitionIgnore = new List<FormTypeDefinition>
            {
                new FormTypeDefinition{ 
                    // Both ignore entries yield the same FormType.Ignore, so which of the two a
                    // name is added to does not change the outcome.
                    FormType = FormType.Ignore, 
                    Names = new List<string> { "non-connector", "sysqueconnect", "set back", "setback"}},
                new FormTypeDefinition{ 
                    FormType = FormType.Ignore, 
                    Names = new List<string> { 
                    "FabPro_ReferencePoint",
                    "FabPro_SpoolId",
                    "FabPro_DistanceToGrid",
                    "FabPro_RollingOffsetBox",
                    "FabPro_FieldPoint",
                    "FabPro_Attachment"
                    }
                }
            }; 

            // This single hanger definition is tested directly, not through a list. It runs after
            // the accessory list, so a part the accessory list accepts is never reported as a
            // hanger.
            FormTypeDefinition FormTypeDefinitionHanger =
                new FormTypeDefinition
                {
                    FormType = FormType.Hanger,
                    Names = new List<string> { "hanger", "clevis", "pipe roll", "riser clamp", "roller", "roll support", "swivel", "trapeze" }
                };

            // Entries are tried in list order, and the first one accepted wins. The specific weld
            // names ("butt weld", "field weld", "shop weld", "orbital weld", "socket weld", "mig
            // weld") sit ahead of the Joint entry with the bare "weld", so they are tried before
            // it. Likewise "bolt set" and "screw set" come before the generic entries further
            // down. Every entry here sets ConnectorCount to 0, unlike the count-keyed Elbow, Wye
            // and Tee entries in the table.
            List<FormTypeDefinition> FormTypeDefinitionIs_Accessory = new List<FormTypeDefinition>
            {
                new FormTypeDefinition{ 
                    // Valve heads the list, so it is tried before every other entry at this stage.
                    // Take family "Valve Body" with type "Flanged", which joins to "Valve Body:
                    // Flanged". If the Valve entry accepts that text, the result is Valve, and the
                    // later Flange entry, which lists "flanged", is never reached. Because this
                    // whole stage runs before the table, the table's EndCap entry for "stub end"
                    // and its Undefined entries for "strainer" and "valve" are reached only for
                    // parts that the matching entries here reject.
                    FormType = FormType.Valve, Names = new List<string> { "valve", "vlv", "bfv"}, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.StubEnd, Names = new List<string> { "stub end"}, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.Accessory, Names = new List<string> { "air separator", "meter", "thermowell", "expansion joint"}, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.Strainer, Names = new List<string> { "strainer"}, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.CircuitSetter, Names = new List<string> { "circuit setter"}, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.SuctionDiffuser, Names = new List<string> { "suction diffuser"}, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.FlexConnector, Names = new List<string> { "flex connector", "flexible hose", "flex", "connector"}, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.Flange, Names = new List<string> { "flanged","flange", "flg", "welding ferrule" }, ConnectorCount = 0 },
                new FormTypeDefinition{
                    FormType = FormType.Gasket, Names = new List<string> { "gasket" }, ConnectorCount = 0 },
                new FormTypeDefinition{ 
                    FormType = FormType.Sleeve, Names = new List<string> { "sleeve" }, ConnectorCount = 0 },
                new FormTypeDefinition{
                    FormType = FormType.ButtWeld, Names = new List<string> { "butt weld" }, ConnectorCount = 0 },
                new FormTypeDefinition{
                    FormType = FormType.FieldWeld, Names = new List<string> { "field weld" }, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.ShopWeld, Names = new List<string> { "shop weld" }, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.OrbitalWeld, Names = new List<string> { "orbital weld" }, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.SocketWeld, Names = new List<string> { "socket weld" }, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.MigWeld, Names = new List<string> { "mig weld" }, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.Braze, Names = new List<string> { "braze" }, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.BoltSet, Names = new List<string> { "bolt set", "boltset" }, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.ScrewSet, Names = new List<string> { "screw set" }, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.Solder, Names = new List<string> { "solder" }, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.Thread, Names = new List<string> { "thread" }, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.Bushing, Names = new List<string> { "bushing" }, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.Solvent, Names = new List<string> { "solvent" }, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.Joint, Names = new List<string> { "joint", "weld" }, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.Point, Names = new List<string> { "point", "atom" }, ConnectorCount = 0},
                new FormTypeDefinition{
                    FormType = FormType.Stanchion, Names = new List<string> { "stanchion" }, ConnectorCount = 0},
            };

            // formType starts at None, and each stage below runs only while it is still None. That
            // check is what gives the earlier stages priority over the later ones.
            FormType formType = FormType.None;
            // GetFormType already tests the bare family name against a HashSet of FabPro names for
            // an exact match, and that set also holds "FabPro_Box". This stage instead hands the
            // joined "family: type" text to IsEquivalentTo, so the FabPro names can match by
            // whatever rule that method applies. "non-connector" is also listed in the table's
            // Return_fitting Joint entry. Because this stage runs first, that Joint entry can
            // apply only to names the ignore entries reject.
            if (formType == FormType.None)
            {
                // The text tested is the family name and type name joined by ": ". For example,
                // family "Pipe Elbow" with type "Standard" gives "Pipe Elbow: Standard". In C# a
                // null familyName or typeName joins as an empty string, so the concatenation
                // itself does not throw. The same joined text, connector count and part type are
                // passed to every stage.
                var ftd = FormTypeDefinitionIgnore.FirstOrDefault(p => p.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType));
                // FirstOrDefault returns null when no entry is accepted, which leaves formType at
                // None for the next stage.
                if (ftd != null)
                {
                    // Both ignore entries carry FormType.Ignore, so this assignment can only
                    // produce Ignore. Ignore is not None, so every later None check in this method
                    // fails, and the method returns Ignore.
                    formType = ftd.FormType;
                }
            }
            // For each entry tried, the lambda rebuilds the joined text. Since FirstOrDefault
            // stops at the first accepted entry, a match near the top of the list costs fewer
            // concatenations and IsEquivalentTo calls than one near the bottom. The revitPartType
            // passed here is the caller's value. Unlike the table entries, these definitions never
            // had their own part type set to match it.
            if (formType == FormType.None)
            {
                // This runs only for parts the ignore stage did not catch. The accessory names are
                // checked whatever the part category, and before the table for that category.
                var ftd = FormTypeDefinitionIs_Accessory.FirstOrDefault(p => p.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType));
                // Each stage declares its own ftd inside its own block, so the same name can be
                // used again without clashing.
                if (ftd != null)
                {
                    // In this method, Point, Stanchion, CircuitSetter, SuctionDiffuser,
                    // FlexConnector, Gasket and Sleeve can only come from this assignment, because
                    // no table entry carries those form types.
                    formType = ftd.FormType;
                }
            }
            // On a match this assigns the FormType.Hanger constant rather than the definition's
            // own FormType. Both are Hanger today, so changing one without the other would make
            // the two disagree.
            if (formType == FormType.None && FormTypeDefinitionHanger.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType))
            {
                // The table maps the RevitPartType.Hanger key to Accessory. A Hanger-category part
                // whose joined name this definition rejects therefore comes out as Accessory, if
                // the table entry accepts it. Conversely, a part in the Tee category whose name
                // this definition accepts is reported as Hanger, even though its table list would
                // have given Elbow, Tee or Cross.
                formType = FormType.Hanger;
            }
            // The revitPartType passed in is the dictionary key, and the loop above set every
            // stored definition's RevitPartType to that key, so any part-type comparison inside
            // IsEquivalentTo sees equal values at this stage. GetFormType turns an unparsable part
            // type into Undefined, so those parts are looked up in the Undefined list (separators,
            // gauges, strainers, valves). The three Tee-list entries differ only in ConnectorCount
            // (2, 3 and 4), so which one is chosen depends on how IsEquivalentTo compares
            // connectorCount with that field.
            if (formType == FormType.None)
            {
                // Only the list for the given category is searched. ContainsKey guards the
                // indexer, which would throw KeyNotFoundException for a category with no entry. A
                // category with no key, such as RevitPartType.MultiPort, leaves formType at None
                // unless an earlier stage matched.
                var ftd = _sysqueRevitPartTypeFormTypeDefinitions.ContainsKey(revitPartType)
                    ? _sysqueRevitPartTypeFormTypeDefinitions[revitPartType].FirstOrDefault(p => p.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType))
                    : null;
                // ftd is null either when the category has no key or when its list exists but
                // IsEquivalentTo rejects every entry. Both cases leave formType unchanged.
                if (ftd != null)
                {
                    // The value returned is the entry's own FormType. This may differ from the
                    // category key: for example, a Union-category part can come out as Cross, and
                    // a Reducer-category part as Elbow, depending on which entry is accepted
                    // first.
                    formType = ftd.FormType;
                }
            }
            // Returns FormType.None when no stage matched, and FormType.Ignore for parts matched
            // by the ignore names.
            return formType;
        }


    }
}

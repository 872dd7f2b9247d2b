/*
 * Classifies a Revit fitting into a fabrication FormType from its family name, type name,
 * connector count and RevitPartType. On the first call, the method builds a static table keyed by
 * RevitPartType and stamps each candidate FormTypeDefinition with the key of the list that holds
 * it. Later calls reuse that table. Each call then tries three stages in order: one hanger rule,
 * then three ignore rules, then the candidate list for the caller's part type. Every test goes
 * through FormTypeDefinition.IsEquivalentTo, with the string familyName + ": " + typeName, the
 * connector count and the part type. The only state shared between calls is the static table
 * field, which the lookup stage reads and which must be built and stamped before that stage runs.
 */
using BradeLia.Common.Enumerations;
using System.Collections.Generic;
using System.Linq;

namespace Elements
{
    public static partial class FormTypes
    {
        /// <summary>
        /// Maps a fitting to a fabrication form type, using its family name, type name, connector
        /// count and Revit part type. There are three passes, in fixed order: the hanger rule, then
        /// the ignore rules, then the per-part-type table. The first pass that matches wins. The
        /// result is FormType.None when nothing matches.
        /// </summary>
        private static FormType GetFormTypeQuaretix(string familyName, string typeName, int connectorCount, RevitPartType revitPartType)
        {
            // The table is built lazily on the first call and then reused on every later call, so
            // changes to it only take effect in a fresh process. The check and the assignment are
            // not locked. Two threads making the first call together could each build the table,
            // and the last assignment wins. The contents are the same either way.
            if (_quaretixRevitPartTypeFormTypeDefinitions == null)
            {
                // The collection initializer builds the whole dictionary before it is assigned to
                // the field. Each pair is added with Add, so a key listed twice would throw
                // ArgumentException during construction. The field would then stay null, and the
                // next call would try the build again. Inside each value, list order is the order
                // FirstOrDefault uses in the lookup stage. Inserting, removing or reordering an
                // entry therefore changes which definition wins for any name that two entries in
                // the same list share.
                _quaretixRevitPartTypeFormTypeDefinitions = new Dictionary<RevitPartType, List<FormTypeDefinition>>
                {
                    {
                        RevitPartType.Cap,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // BlindFlange is listed ahead of Cap, so a name containing "blind
                                // flange" is resolved before the shorter keywords below it.
                                FormType = FormType.BlindFlange,
                                Names = new List<string>() { "blind flange", "flange - blind" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Cap,
                                Names = new List<string>() { "cap" },
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Plug,
                                Names = new List<string>()
                                {
                                    "plug"
                                }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.StubEnd,
                                Names = new List<string>()
                                {
                                    "stub end"
                                }
                            }
                        }
                    },
                    {
                        RevitPartType.Cross,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // An entry with no Names or ConnectorCount acts as a fallback for
                                // its part type. Any fitting of that part type reaches it unless
                                // an earlier entry in the same list matched first.
                                FormType = FormType.Cross
                            }
                        }
                    },
                    {
                        RevitPartType.Elbow,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // The Elbow list holds a single candidate that sets only FormType.
                                // An Elbow part therefore gives Elbow when IsEquivalentTo accepts
                                // a definition with no names or connector count, and None
                                // otherwise. Bend, Elbow45 and TransitionWithUnion below use the
                                // same single-candidate shape with the same Elbow result.
                                FormType = FormType.Elbow
                            }
                        }
                    },
                    {
                        RevitPartType.MultiPort,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // MultiPort parts map to Accessory, not to a form type of their
                                // own. The Hanger list has an Accessory entry that sets
                                // RevitPartType.MultiPort inline, but that entry adds nothing to
                                // this list. It stays in the Hanger list, and the stamping loop
                                // rewrites its part type to Hanger.
                                FormType = FormType.Accessory
                            }
                        }
                    },
                    {
                        RevitPartType.Offset,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Offset parts give Offset. RollingOffset and Cylinder further
                                // down also resolve to Offset, so three part types share this
                                // result.
                                FormType = FormType.Offset
                            }
                        }
                    },
                    {
                        RevitPartType.Tee,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Tee parts give Tee. Elbow90_Lateral, Lateral and Wye below also
                                // resolve to Tee through single unnamed candidates, so the Wye
                                // part type does not give the Wye form type. That form type comes
                                // only from the counted, named entries under UMiscellaneous,
                                // Hanger and Splitter, or from the unnamed PipeType fallback.
                                FormType = FormType.Tee
                            }
                        }
                    },
                    {
                        RevitPartType.Transition,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // The list holds two unnamed fallbacks. The first one,
                                // ReducerConcentric, matches before Elbow, so under first-match
                                // order Elbow is never reached unless IsEquivalentTo rejects the
                                // first.
                                FormType = FormType.ReducerConcentric
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Elbow
                            }
                        }
                    },
                    {
                        RevitPartType.Union,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // The stamping loop overwrites this inline Cross part type with
                                // Union, so the entry is tested only as a Union candidate. Its
                                // keyword list lets double fixture and double sanitary fittings
                                // modelled as Union parts resolve to the Cross form type. Spelling
                                // variants such as "double sanitary tee" and "double-sanitary-tee"
                                // are separate keywords, so a new spelling needs its own entry in
                                // this list.
                                FormType = FormType.Cross,
                                Names = new List<string>() { "cross", "double fixture tee", "double sanitary tee", "double-sanitary-tee", "double combination", "double fixture", "dbl fixture", "figure one", "double ty" },
                                RevitPartType = RevitPartType.Cross
                            },
                            new FormTypeDefinition
                            {
                                // Union is an unnamed fallback placed after the named Cross
                                // entry. Under first-match order, a Union part not named as a
                                // cross resolves to Union before the Damper fallback below it is
                                // tested.
                                FormType = FormType.Union
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Damper
                            }
                        }
                    },
                    {
                        RevitPartType.UMiscellaneous,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // These entries are tried in list order, so a name containing both
                                // "union" and "flange" resolves to Union.
                                FormType = FormType.Nipple,
                                Names = new List<string>()
                                {
                                    "nipple"
                                }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Bushing,
                                Names = new List<string>()
                                {
                                    "bushing"
                                }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Adapter,
                                Names = new List<string>()
                                {
                                    "adapter"
                                }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Union,
                                Names = new List<string>()
                                {
                                    "union"
                                }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Coupling,
                                Names = new List<string>()
                                {
                                    "expansion"
                                }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Flange,
                                Names = new List<string>() { "flange", "flg", "welding ferrule" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Elbow,
                                Names = new List<string>() { "bend", "elbow", "ell", "sweep", "dlfl" },
                                ConnectorCount = 2,
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Wye,
                                Names = new List<string>() { "bend", "elbow", "ell", "sweep", "dlfl" },
                                ConnectorCount = 3,
                            }
                        }
                    },
                    {
                        RevitPartType.Valve,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Valve parts give Valve. InlineValve and ValveBreaksInto further
                                // down give the same result, while Valve3D gives Accessory
                                // instead.
                                FormType = FormType.Valve
                            }
                        }
                    },
                    {
                        RevitPartType.Equipment,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Equipment parts give Equipment. The only other route to the
                                // Equipment form type is the "prv station" keyword in the Hanger
                                // list.
                                FormType = FormType.Equipment,
                            }
                        }
                    },
                    {
                        RevitPartType.FlangeComponent,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // FlangeComponent maps to Accessory, not Flange. The Flange form
                                // type is reached only through the named Flange entries under
                                // UMiscellaneous, Hanger, EndCap and Connection, or through
                                // EndCap's unnamed last entry.
                                FormType = FormType.Accessory
                            }
                        }
                    },
                    {
                        RevitPartType.Fitting,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Generic Fitting parts resolve to Accessory through one unnamed
                                // candidate. This list has no name-based refinement, so every
                                // Fitting that IsEquivalentTo accepts gets the same result.
                                FormType = FormType.Accessory
                            }
                        }
                    },
                    {
                        RevitPartType.Endcap,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Endcap here and EndCap further down are separate keys with
                                // different lists. This one gives Accessory. The other resolves
                                // flanges, weld gaps, couplings, adapters and butt welds by name,
                                // and falls back to Flange. A caller passing the other of the two
                                // part types gets a different result for the same names.
                                FormType = FormType.Accessory
                            }
                        }
                    },
                    {
                        RevitPartType.ElbowOrTee,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Here the connector count alone picks the result: 2 gives Elbow,
                                // 3 gives Tee and 4 gives Cross. A fitting with any other count
                                // gets no form type.
                                FormType = FormType.Elbow,
                                ConnectorCount = 2
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Tee,
                                ConnectorCount = 3
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Cross,
                                ConnectorCount = 4
                            }
                        }
                    },
                    {
                        RevitPartType.FlexHose,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // FlexHose parts resolve to Cross through one unnamed candidate.
                                // Cross, Threeway and DoubleWye share this result.
                                FormType = FormType.Cross
                            }
                        }
                    },
                    {
                        RevitPartType.Bend,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Bend parts resolve to Elbow, the same result as Elbow, Elbow45
                                // and TransitionWithUnion.
                                FormType = FormType.Elbow
                            }
                        }
                    },
                    {
                        RevitPartType.Elbow90_Lateral,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Elbow90_Lateral resolves to Tee, alongside Tee, Lateral and Wye.
                                FormType = FormType.Tee
                            }
                        }
                    },
                    {
                        RevitPartType.Threeway,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Threeway resolves to Cross, as do Cross, FlexHose and DoubleWye.
                                FormType = FormType.Cross
                            }
                        }
                    },
                    {
                        RevitPartType.TransitionWithUnion,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // TransitionWithUnion gives Elbow, not a reducer or a union. It
                                // has no candidate like the ones under Transition or
                                // ReducerOrUnion.
                                FormType = FormType.Elbow
                            }
                        }
                    },
                    {
                        RevitPartType.Reducer,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Reducer parts give Accessory. ReducerConcentric comes only from
                                // the Transition, ReducerOrUnion and Connection lists, and
                                // ReducerEccentric only from the Hanger and Connection lists.
                                FormType = FormType.Accessory
                            }
                        }
                    },
                    {
                        RevitPartType.RollingOffset,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // RollingOffset shares the Offset result with Offset and Cylinder.
                                FormType = FormType.Offset
                            }
                        }
                    },
                    {
                        RevitPartType.Lateral,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Lateral gives Tee, the same as the Wye and Elbow90_Lateral part
                                // types.
                                FormType = FormType.Tee
                            }
                        }
                    },
                    {
                        RevitPartType.ReducerOrUnion,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // ReducerOrUnion has the same two-candidate shape as Transition:
                                // an unnamed ReducerConcentric first and an unnamed Union second.
                                // Neither carries names or a connector count, so with
                                // FirstOrDefault the Union result is returned only when
                                // IsEquivalentTo rejects the first definition and accepts the
                                // second.
                                FormType = FormType.ReducerConcentric
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Union
                            }
                        }
                    },
                    {
                        RevitPartType.Elbow45,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Elbow45 gives Elbow, so the angle in the part type is not
                                // carried into the form type.
                                FormType = FormType.Elbow
                            }
                        }
                    },
                    {
                        RevitPartType.DoubleWye,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // DoubleWye gives Cross, the same result as Threeway and FlexHose.
                                FormType = FormType.Cross
                            }
                        }
                    },
                    {
                        RevitPartType.Wye,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // The Wye part type gives Tee, not the Wye form type.
                                FormType = FormType.Tee
                            }
                        }
                    },
                    {
                        RevitPartType.Hanger,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // "flange set" comes before the plain "flange" entry so that bolt
                                // sets are not taken as flanges. The order only matters if
                                // IsEquivalentTo matches on substrings.
                                FormType = FormType.BoltSet,
                                Names = new List<string>() { "flange set" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Flange,
                                Names = new List<string>() { "flange", "flg", "welding ferrule" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Coupling,
                                Names = new List<string>() { "expansion", "dielectric transition", "coupling" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Adapter,
                                Names = new List<string>() { "adapter" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Union,
                                Names = new List<string>() { "union" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.ReturnBend,
                                Names = new List<string>() { "return" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Joint,
                                Names = new List<string>() { "non-connector", "engagementfix" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Elbow,
                                Names = new List<string>() { "bend", "elbow", "ell", "sweep", "dlfl" },
                                ConnectorCount = 2,
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Wye,
                                Names = new List<string>() { "bend", "elbow", "ell", "sweep", "dlfl" },
                                ConnectorCount = 3,
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Accessory,
                                RevitPartType = RevitPartType.MultiPort,
                                Names = new List<string>() { "steam trap", "carrier", "air separator", "vacuum breaker", "meter", "petes plug", "pressure snubber", "thermowell", "accessory" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.ReducerEccentric,
                                Names = new List<string>() { "eccentric reducer" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.SuctionDiffuser,
                                Names = new List<string>() { "suction diffuser" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Equipment,
                                Names = new List<string>() { "prv station" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Accessory,
                                Names = new List<string>() { "ahu drop", "pump drop" }
                            }
                        }
                    },
                    {
                        RevitPartType.Unknown,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Unknown parts resolve to Accessory. A part type that has no key
                                // in this dictionary gives None instead, so Unknown and an absent
                                // key lead to different results.
                                FormType = FormType.Accessory
                            }
                        }
                    },
                    {
                        RevitPartType.Cylinder,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Cylinder resolves to Offset.
                                FormType = FormType.Offset
                            }
                        }
                    },
                    {
                        RevitPartType.TeeOrWye,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // TeeOrWye gives Accessory. Unlike ElbowOrTee, it has no
                                // connector-count entries to tell the shapes apart.
                                FormType = FormType.Accessory
                            }
                        }
                    },
                    {
                        RevitPartType.Glue,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Glue parts give Accessory.
                                FormType = FormType.Accessory
                            }
                        }
                    },
                    {
                        RevitPartType.Ring,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Ring parts give Accessory.
                                FormType = FormType.Accessory
                            }
                        }
                    },
                    {
                        RevitPartType.AttachmentAutoFabricable,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // AttachmentAutoFabricable gives Breeches. No other entry in the
                                // table or in the hanger and ignore rules produces that form type.
                                FormType = FormType.Breeches
                            }
                        }
                    },
                    {
                        RevitPartType.EndCap,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Flange is checked before ButtWeld, so the "flange" keyword on
                                // the ButtWeld entry never decides a result. The last entry is an
                                // unnamed Flange fallback that catches the rest of this part type.
                                FormType = FormType.Flange,
                                Names = new List<string>() { "flange", "flg", "welding ferrule" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Joint,
                                Names = new List<string>() { "weld gap" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Coupling,
                                Names = new List<string>() { "coupling" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Adapter,
                                Names = new List<string>() { "adapter" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Joint,
                                Names = new List<string>() { "engagementfix" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.ButtWeld,
                                Names = new List<string>() { "buttweld", "flange" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Flange
                            }
                        }
                    },
                    {
                        RevitPartType.Joint,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Joint part types give Coupling. The Joint form type comes only
                                // from the named entries under Hanger, EndCap and Connection.
                                FormType = FormType.Coupling
                            }
                        }
                    },
                    {
                        RevitPartType.Strap,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Strap parts give Accessory.
                                FormType = FormType.Accessory
                            }
                        }
                    },
                    {
                        RevitPartType.Gasket,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Gasket parts give Accessory.
                                FormType = FormType.Accessory
                            }
                        }
                    },
                    {
                        RevitPartType.Branch,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // The named branch fittings are tried in order, and OLet is the
                                // last, unnamed, fallback. The short keywords "tol" and "wol" can
                                // appear inside longer names, so entries placed before them take
                                // priority.
                                FormType = FormType.Sockolet,
                                Names = new List<string>() { "sockolet" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.FishMouth,
                                Names = new List<string>() { "fishmou" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Outlet,
                                Names = new List<string>() { "outlet" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.PulledTee,
                                Names = new List<string>() { "pulled tee" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Threadolet,
                                Names = new List<string>() { "threadolet", "thread-o-let", "thread o-let", "tol" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Weldolet,
                                Names = new List<string>() { "weldolet", "weld-o-let", "weld o-let", "wol" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Anvilet,
                                Names = new List<string>() { "anvilet" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.OLet
                            }
                        }
                    },
                    {
                        RevitPartType.Tap,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Tap part types give OLet, the same result as the Branch list's
                                // unnamed last entry. The Tap form type, by contrast, comes only
                                // from CutEnd and ThreadedEnd below.
                                FormType = FormType.OLet
                            }
                        }
                    },
                    {
                        RevitPartType.FittingEnd,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // FittingEnd parts give Accessory.
                                FormType = FormType.Accessory
                            }
                        }
                    },
                    {
                        RevitPartType.GroovedFabricationPart,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // GroovedFabricationPart parts give Accessory.
                                FormType = FormType.Accessory
                            }
                        }
                    },
                    {
                        RevitPartType.CutEnd,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // CutEnd gives the Tap form type.
                                FormType = FormType.Tap
                            }
                        }
                    },
                    {
                        RevitPartType.ThreadedEnd,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // ThreadedEnd also gives Tap, the only other source of that form
                                // type.
                                FormType = FormType.Tap
                            }
                        }
                    },
                    {
                        RevitPartType.Splitter,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Splitter resolves in this order: a name with 3 connectors gives
                                // Wye, "outlet" with 2 connectors gives Outlet, and everything
                                // else gives Tee.
                                FormType = FormType.Wye,
                                Names = new List<string>() { "wye", "lateral", "sanitary" },
                                ConnectorCount = 3
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Outlet,
                                Names = new List<string>() { "outlet" },
                                ConnectorCount = 2
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Tee
                            }
                        }
                    },
                    {
                        RevitPartType.Valve3D,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Valve3D gives Accessory, unlike Valve, InlineValve and
                                // ValveBreaksInto, which give Valve.
                                FormType = FormType.Accessory
                            }
                        }
                    },
                    {
                        RevitPartType.Fastener,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Fastener parts give Accessory.
                                FormType = FormType.Accessory
                            }
                        }
                    },
                    {
                        RevitPartType.EndOther,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // EndOther parts give Accessory.
                                FormType = FormType.Accessory
                            }
                        }
                    },
                    {
                        RevitPartType.Connection,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // Keyword order matters here. "transition" maps to Transition
                                // before the Coupling entries that also list it. "eccentric" is
                                // tried before "reduc", so eccentric reducers are not taken as
                                // concentric ones. The generic Joint entry with "joint" and "weld"
                                // comes last so that the specific weld types above it win.
                                FormType = FormType.Transition,
                                Names = new List<string>() { "transition" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.ReducerEccentric,
                                Names = new List<string>() { "eccentric", "ecc red", "ecc" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.ReducerConcentric,
                                Names = new List<string>() { "reduc", "increaser", "cone", "bellmouth", "taper", "eschuteon" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Coupling,
                                Names = new List<string>() { "coupling", "coupler", "cplg", "clamp", "gland", "expansion", "quickvic", "quick rigid",
                                    "transition", "marvel ring", "nip gxt", "transition band", "hose barb", "extension", "distributor end", "hose bibb", "cover ring", "band", "hub fitting" },
                                RevitPartType = RevitPartType.Transition
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Bushing,
                                Names = new List<string>() { "bushing" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Coupling,
                                Names = new List<string>() { "coupling", "coupler", "cplg", "clamp", "gland", "expansion", "quickvic", "quick rigid",
                                    "transition", "marvel ring", "nip gxt", "transition band", "hose barb", "extension", "distributor end", "hose bibb", "cover ring", "band", "hub fitting" },
                                RevitPartType = RevitPartType.Union
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Adapter,
                                Names = new List<string>() { "adapter" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Union,
                                Names = new List<string>() { "union" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Nipple,
                                Names = new List<string>() { "nipple", "pup", "waterway" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.ButtWeld,
                                Names = new List<string>() { "butt weld" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.FieldWeld,
                                Names = new List<string>() { "field weld" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.ShopWeld,
                                Names = new List<string>() { "shop weld" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.OrbitalWeld,
                                Names = new List<string>() { "orbital weld" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.SocketWeld,
                                Names = new List<string>() { "socket weld" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.BoltSet,
                                Names = new List<string>() { "bolt set" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.ScrewSet,
                                Names = new List<string>() { "screw set" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Solder,
                                Names = new List<string>() { "solder" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Thread,
                                Names = new List<string>() { "thread" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Bushing,
                                Names = new List<string>() { "bushing" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Solvent,
                                Names = new List<string>() { "solvent" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Flange,
                                Names = new List<string>() { "flange", "flg", "welding ferrule" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Joint,
                                Names = new List<string>() { "joint", "weld" }
                            }
                        }
                    },
                    {
                        RevitPartType.InlineValve,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // InlineValve gives Valve.
                                FormType = FormType.Valve
                            }
                        }
                    },
                    {
                        RevitPartType.ValveBreaksInto,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // ValveBreaksInto gives Valve.
                                FormType = FormType.Valve
                            }
                        }
                    },
                    {
                        RevitPartType.PipeType,
                        new List<FormTypeDefinition>
                        {
                            new FormTypeDefinition
                            {
                                // An adapter name gives Adapter. Any other PipeType part falls
                                // back to Wye.
                                FormType = FormType.Adapter,
                                Names = new List<string>() { "adapter" }
                            },
                            new FormTypeDefinition
                            {
                                FormType = FormType.Wye
                            }
                        }
                    }
                };

                // The stamping loop runs only on the call that builds the table, and it visits
                // every key and every definition once. It sets properties on the definitions but
                // never adds or removes dictionary entries, so enumerating the dictionary while it
                // runs does not throw.
                foreach (KeyValuePair<RevitPartType, List<FormTypeDefinition>> keyValuePair in _quaretixRevitPartTypeFormTypeDefinitions)
                {
                    // Each definition is a separate instance created inside exactly one list, so
                    // each one is stamped exactly once. No definition ends up with two keys.
                    foreach (FormTypeDefinition formTypeDefinition in keyValuePair.Value)
                    {
                        // Every definition is stamped with the key of the list that holds it,
                        // after the table is built. This overwrites the RevitPartType set inline
                        // on some entries, for example Cross under Union, MultiPort under Hanger,
                        // and Transition and Union under Connection. Those entries therefore
                        // behave as if they belonged only to their enclosing key. To move a
                        // definition to another part type, move it to that key's list.
                        formTypeDefinition.RevitPartType = keyValuePair.Key;
                    }
                }
            }


            // The hanger rule is a new object on every call and is never stamped by the loop
            // above, so its RevitPartType keeps the property's default value. Whether that default
            // and the connector count of 0 narrow the match is decided inside IsEquivalentTo,
            // which receives the caller's real connectorCount and revitPartType.
            var hangerRule = new FormTypeDefinition
            {
                FormType = FormType.Hanger,
                Names = new List<string>() { "hanger", "clevis", "roller", "pipe roll", "swivel", "trapeze" },
                ConnectorCount = 0,
            };

            // These rules carry no RevitPartType or ConnectorCount, so they are checked for every
            // part type. The third rule's names keep their original capitalisation, unlike the
            // lower-case keywords elsewhere. Whether they still match depends on how
            // IsEquivalentTo compares letter case.
            var formTypeDefinitions = new List<FormTypeDefinition>
            {
                new FormTypeDefinition
                {
                    // Once any of these rules matches, the lookup stage is skipped. A helper
                    // element of any part type, Hanger and Connection included, then gets Ignore
                    // rather than a fitting form type. For example, a Hanger part whose name
                    // contains "non-connector" meets this rule before the Hanger list's Joint
                    // entry that lists the same keyword. That Joint entry can win only if this
                    // rule does not match.
                    FormType = FormType.Ignore,
                    Names = new List<string>() { "non-connector", "sysqueconnect" }
                },
                new FormTypeDefinition
                {
                    FormType = FormType.Ignore,
                    Names = new List<string>() { "set back", "setback" }
                },
                new FormTypeDefinition
                {
                    FormType = FormType.Ignore,
                    Names = new List<string>() { "FabPro_ReferencePoint", "FabPro_SpoolId", "FabPro_DistanceToGrid", "FabPro_RollingOffsetBox", "FabPro_FieldPoint", "FabPro_Attachment" },
                }
            };
            // None means "not yet classified". Each later pass runs only while the result is still
            // None.
            var formType = FormType.None;
            // Hangers are tested first and on their own, so a support whose name also contains a
            // helper keyword such as "non-connector" is still reported as Hanger. The rule is
            // rebuilt on every call, as is the ignore list below. It asks for a connector count of
            // 0. The matching string joins family and type with ": ", for example "Clevis: 2 inch"
            // for familyName "Clevis" and typeName "2 inch".
            if (hangerRule.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType))
            {
                // Hanger is final. Both later stages first check for None, so neither runs, and no
                // ignore rule or table entry can replace this result.
                formType = FormType.Hanger;
            }
            // The ignore rules run only when the hanger test gave nothing. They run before the
            // part-type table, so a helper object is marked Ignore even when its part type has a
            // matching entry.
            if (formType == FormType.None)
            {
                // FirstOrDefault takes the first ignore rule that matches. The name string is
                // rebuilt each time the predicate runs.
                FormTypeDefinition formTypeDefinition = formTypeDefinitions.FirstOrDefault((FormTypeDefinition p) => p.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType));
                // A null here means no ignore rule matched. formType then stays None, and control
                // moves on to the part-type lookup.
                if (formTypeDefinition != null)
                {
                    // The value assigned here is always Ignore, because all three ignore rules
                    // carry that form type. The only difference between them is their keywords.
                    formType = formTypeDefinition.FormType;
                }
            }
            // This is reached only when neither the hanger rule nor an ignore rule matched. The
            // lookup uses the caller's revitPartType. Definitions under other keys are never
            // tried, even when their names would match.
            if (formType == FormType.None)
            {
                // A part type with no key in the table gives null and then FormType.None. The same
                // happens when no definition in its list matches. Within a list, FirstOrDefault
                // takes the first definition that matches, so order decides overlaps. Under
                // Connection, "transition" reaches Transition before the Coupling entry that also
                // lists it. "eccentric" reaches ReducerEccentric before "reduc" can match
                // ReducerConcentric. Both Bushing entries map to the same result, so only the
                // first one ever applies.
                FormTypeDefinition formTypeDefinition2 = _quaretixRevitPartTypeFormTypeDefinitions.ContainsKey(revitPartType) ? _quaretixRevitPartTypeFormTypeDefinitions[revitPartType].FirstOrDefault((FormTypeDefinition p) => p.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType)) : null;
                // Null covers two cases: a part type with no key, and a key whose list has no
                // matching candidate. In both, formType stays None and is returned as it is.
                if (formTypeDefinition2 != null)
                {
                    // The result is the FormType of the first candidate that matches in list
                    // order. For example, an EndCap part whose name contains "flange" gives Flange
                    // from the first entry, and the ButtWeld entry further down is never tested
                    // for it.
                    formType = formTypeDefinition2.FormType;
                }
            }
            // FormType.None reaches the caller whenever no pass matched. Callers need to handle it
            // as "unclassified".
            return formType;
        }
    }
}

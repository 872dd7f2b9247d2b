/*
 * Maps a family name, type name, connector count and Revit part type to a FormType in three
 * stages, and each stage runs only while the result is still None. The first stage is one hanger
 * keyword definition, the second is a list of ignore definitions, and the third is the list stored
 * under the part's RevitPartType in a static table. Every stage calls IsEquivalentTo with the same
 * text, "family: type", and passes the caller's connector count and part type unchanged. The table
 * is built on the first call, each definition is then stamped with the key it sits under, and
 * later calls reuse those same objects. Within a list the first definition that matches decides
 * the result, and the method returns None when no stage matches.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Common.Enumerations;

namespace Elements
{
    public static partial class FormTypes
    {
        //A user can make a change to system wide form type definitions and only have it update on their version of bim pro
        //which can cause inconsitacies.  So SysqueConnect or Setback or FabPro_* will always be marked as ignore forms regardless of what is in the database.


        private static FormType GetFormTypeQuaretix(string familyName, string typeName, int connectorCount, 
            RevitPartType revitPartType)
        {
            // FormTypes is a static class, so this table lives as long as the AppDomain and is
            // built only on the first call. Later calls reuse it. Edits to the entries below take
            // effect only when the process starts again.
            if (_quaretixRevitPartTypeFormTypeDefinitions == null)
            {
                // A collection initializer adds each key with Add, so a RevitPartType listed twice
                // throws when the table is built. The whole dictionary is created before it is
                // assigned. If the initializer throws, the field stays null and the next call
                // tries to build it again.
                _quaretixRevitPartTypeFormTypeDefinitions = new Dictionary<RevitPartType, List<FormTypeDefinition>>
                {
                    {RevitPartType.Cap, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // "blind flange" sits in the first entry, so a blind flange name that
                            // also matches a later entry is still returned as BlindFlange.
                            FormType = FormType.BlindFlange,
                            Names = new List<string>
                            {
                                "blind flange",
                                "flange - blind"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Cap,
                            Names = new List<string>
                            {
                                "cap"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Plug,
                            Names = new List<string>
                            {
                                "plug"
                            }
                        },
                        new()
                        {
                            FormType = FormType.StubEnd,
                            Names = new List<string>
                            {
                                "stub end"
                            }
                        }
                    }},
                    {RevitPartType.Cross, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // A part typed Cross is compared only with this one entry, which has
                            // no keywords and no connector count. If it matches, the result is
                            // Cross. If it does not, the method returns None, because no other
                            // list in the table is searched for this part type.
                            FormType = FormType.Cross,
                            Names = null
                        }
                    }},
                    {RevitPartType.Elbow, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Elbow parts get Elbow from this entry. Elbow also comes from the
                            // Crimped, Elbow2 and Reducer2 keys, from the second Reducer entry,
                            // and from the two-connector entries under Coupling, Sphere and
                            // MultiPort. An Elbow result therefore does not tell which part type
                            // produced it.
                            FormType = FormType.Elbow,
                            Names = null
                        }
                    }},
                    {RevitPartType.Equipment, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // The Equipment part type maps to Accessory, not to
                            // FormType.Equipment. In this table FormType.Equipment comes only from
                            // the Joint key and from the "prv station" entry under Sphere, so here
                            // the part type name and the resulting form type differ.
                            FormType = FormType.Accessory,
                            Names = null
                        }
                    }},
                    {RevitPartType.FlexibleJoint, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // FlexibleJoint parts give Offset. FireProtection and StockLength also
                            // map to Offset, and these three keys are the only places in the table
                            // that produce it.
                            FormType = FormType.Offset,
                            Names = null
                        },
                    }},
                    {RevitPartType.Flange, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // The Flange key holds a single entry with no keywords, and that entry
                            // gives Tee. The flange keyword entries listed under Coupling, Sphere
                            // and FlatFlange are never consulted for a part typed Flange, because
                            // only the list under the part's own key is searched.
                            FormType = FormType.Tee,
                            Names = null
                        }
                    }},
                    {RevitPartType.Reducer, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Both Reducer entries carry no keywords and no connector count.
                            // ReducerConcentric is tried first, and Elbow is returned only when
                            // the first entry fails and the second matches. Whether identical
                            // settings can ever split that way rests on IsEquivalentTo, so
                            // swapping the two entries may change results.
                            FormType = FormType.ReducerConcentric,
                            Names = null
                        },
                        new()
                        {
                            FormType = FormType.Elbow,
                            Names = null
                        }
                    }},
                    {RevitPartType.TubeNote, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // This keyword entry sits ahead of the Union and Damper entries, which
                            // carry no keywords. When a name matches one of these double-tee
                            // phrasings, Cross is returned and neither later entry is tried.
                            // Damper is reached only when both earlier entries fail.
                            FormType = FormType.Cross,
                            Names = new List<string>
                            {
                                "cross",
                                "double fixture tee",
                                "double sanitary tee",
                                "double-sanitary-tee",
                                "double combination",
                                "double fixture",
                                "dbl fixture",
                                "figure one",
                                "double ty",
                            },
                            RevitPartType = RevitPartType.Cross
                        },
                        new()
                        {
                            FormType = FormType.Union,
                            Names = null
                        },
                        new()
                        {
                            FormType = FormType.Damper,
                            Names = null
                        }
                    }},
                    {RevitPartType.Coupling, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Entries are tried in list order. Where a name fits more than one
                            // entry, the earlier one is returned. The elbow and wye entries
                            // further down share the same keywords and differ only by
                            // ConnectorCount (2 and 3).
                            FormType = FormType.Nipple,
                            Names = new List<string>
                            {
                                "nipple"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Bushing,
                            Names = new List<string>
                            {
                                "bushing"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Adapter,
                            Names = new List<string>
                            {
                                "adapter"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Union,
                            Names = new List<string>
                            {
                                "union"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Coupling,
                            Names = new List<string>
                            {
                                "expansion"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Flange,
                            Names = new List<string>
                            {
                                "flange",
                                "flg",
                                "welding ferrule"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Elbow,
                            Names = new List<string>
                            {
                                "bend",
                                "elbow",
                                "ell",
                                "sweep",
                                "dlfl",
                            },
                            ConnectorCount = 2
                        },
                        new()
                        {
                            FormType = FormType.Wye,
                            Names = new List<string>
                            {
                                "bend",
                                "elbow",
                                "ell",
                                "sweep",
                                "dlfl",
                            },
                            ConnectorCount = 3
                        },
                    }},
                    {RevitPartType.Accessory, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // A part whose RevitPartType is Accessory gets FormType.Cap here. Cap
                            // also comes from the "cap" keyword entry under the Cap key. Accessory
                            // results in this table come from other keys, such as Equipment,
                            // Support and Pipe.
                            FormType = FormType.Cap,
                            Names = null
                        }
                    }},
                    {RevitPartType.Joint, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Joint parts give FormType.Equipment. FormType.Joint comes instead
                            // from keyword entries under Sphere ("non-connector",
                            // "engagementfix"), FlatFlange ("weld gap", "engagementfix") and
                            // GroovedCouplingPipe ("joint", "weld").
                            FormType = FormType.Equipment,
                            Names = null
                        }
                    }},
                    {RevitPartType.FireProtection, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Fire protection parts give Offset, as FlexibleJoint and StockLength
                            // do. Once returned, an Offset from any of these three keys looks the
                            // same to callers.
                            FormType = FormType.Offset,
                            Names = null
                        }
                    }},
                    {RevitPartType.BendTag, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // BendTag parts map to Accessory. No keywords or connector count are
                            // set, so whether this entry matches for a given name and count rests
                            // only on IsEquivalentTo.
                            FormType = FormType.Accessory,
                            Names = null
                        }
                    }},
                    {RevitPartType.Support, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // A Support part reaches this entry only after the hanger check. A
                            // support whose "family: type" text matches the hanger definition
                            // therefore comes back as Hanger, and only the others can get
                            // Accessory here.
                            FormType = FormType.Accessory,
                            Names = null
                        }
                    }},
                    {RevitPartType.MultiPort, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // These three entries carry no keywords and differ only by
                            // ConnectorCount: 2 for an elbow, 3 for a tee, 4 for a cross. Any
                            // split between them rests on how IsEquivalentTo uses the connector
                            // count.
                            FormType = FormType.Elbow,
                            Names = null,
                            ConnectorCount = 2
                        },
                        new()
                        {
                            FormType = FormType.Tee,
                            Names = null,
                            ConnectorCount = 3
                        },
                        new()
                        {
                            FormType = FormType.Cross,
                            Names = null,
                            ConnectorCount = 4
                        }
                    }},
                    {RevitPartType.Union, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // The Union part type maps to Cross. FormType.Union is produced
                            // elsewhere: by the "union" keyword entries under Coupling, Sphere and
                            // GroovedCouplingPipe, and by the keyword-free entries under TubeNote
                            // and GroovedFitting.
                            FormType = FormType.Cross,
                            Names = null
                        }
                    }},
                    {RevitPartType.Crimped, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Crimped parts give Elbow, the same result as the Elbow, Elbow2 and
                            // Reducer2 keys.
                            FormType = FormType.Elbow,
                            Names = null
                        }
                    }},
                    {RevitPartType.Mitered, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Mitered parts give Tee rather than an elbow type. This is a single
                            // keyword-free entry, so a matching Mitered part always ends as Tee,
                            // whatever its connector count.
                            FormType = FormType.Tee,
                            Names = null
                        }
                    }},
                    {RevitPartType.Cross2, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Cross2 repeats the Cross mapping with its own list. Each key holds
                            // separate definition objects created by its own initializer, so
                            // editing this entry does not change the Cross key's entry.
                            FormType = FormType.Cross,
                            Names = null
                        }
                    }},
                    {RevitPartType.Elbow2, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Elbow2 parts give Elbow, which mirrors the Elbow key. The entry is a
                            // separate object, so the two can be changed independently.
                            FormType = FormType.Elbow,
                            Names = null
                        }
                    }},
                    {RevitPartType.Tee, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Tee parts give Tee. Tee also comes from the Flange, Mitered and
                            // Valve keys, from the three-connector MultiPort entry, and from the
                            // last entry under Wye.
                            FormType = FormType.Tee,
                            Names = null
                        }
                    }},
                    {RevitPartType.GroovedFitting, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // GroovedFitting tries ReducerConcentric before Union, and neither
                            // entry has keywords or a connector count. Union is returned only when
                            // the first entry does not match and the second does, so the order of
                            // the two decides the result whenever both would match.
                            FormType = FormType.ReducerConcentric,
                            Names = null
                        },
                        new()
                        {
                            FormType = FormType.Union,
                            Names = null
                        }
                    }},
                    {RevitPartType.Reducer2, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Reducer2 maps to Elbow, while the Reducer key tries
                            // ReducerConcentric before its Elbow entry. The two reducer keys
                            // therefore do not give the same result.
                            FormType = FormType.Elbow,
                            Names = null
                        }
                    }},
                    {RevitPartType.Valve, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Valve, Valve1 and Valve2 are separate keys that give Tee, Valve and
                            // Accessory respectively. A part typed Valve gets Tee from this single
                            // entry.
                            FormType = FormType.Tee,
                            Names = null
                        }
                    }},
                    {RevitPartType.Cylinder, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Cylinder parts give Cross, as do the Cross, Cross2 and Union keys
                            // and the four-connector MultiPort entry.
                            FormType = FormType.Cross,
                            Names = null
                        }
                    }},
                    {RevitPartType.Sphere, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // "flange set" is placed ahead of the Flange entry, whose keywords
                            // include "flange". When a name matches both, FirstOrDefault returns
                            // BoltSet. Moving this entry lower would change that result.
                            FormType = FormType.BoltSet,
                            Names = new List<string>
                            {
                                "flange set"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Flange,
                            Names = new List<string>
                            {
                                "flange",
                                "flg",
                                "welding ferrule"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Coupling,
                            Names = new List<string>
                            {
                                "expansion",
                                "dielectric transition",
                                "coupling"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Adapter,
                            Names = new List<string>
                            {
                                "adapter"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Union,
                            Names = new List<string>
                            {
                                "union"
                            }
                        },
                        new()
                        {
                            FormType = FormType.ReturnBend,
                            Names = new List<string>
                            {
                                "return"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Joint,
                            Names = new List<string>
                            {
                                "non-connector",
                                "engagementfix"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Elbow,
                            Names = new List<string>
                            {
                                "bend",
                                "elbow",
                                "ell",
                                "sweep",
                                "dlfl",
                            },
                            ConnectorCount = 2
                        },
                        new()
                        {
                            FormType = FormType.Wye,
                            Names = new List<string>
                            {
                                "bend",
                                "elbow",
                                "ell",
                                "sweep",
                                "dlfl",
                            },
                            ConnectorCount = 3
                        },
                        new()
                        {
                            FormType = FormType.Accessory,
                            Names = new List<string>
                            {
                                "steam trap",
                                "carrier",
                                "air separator",
                                "vacuum breaker",
                                "meter",
                                "petes plug",
                                "pressure snubber",
                                "thermowell",
                                "accessory",
                            },
                            RevitPartType = RevitPartType.MultiPort
                        },
                        new()
                        {
                            FormType = FormType.ReducerEccentric,
                            Names = new List<string>
                            {
                                "eccentric reducer"
                            }
                        },
                        new()
                        {
                            FormType = FormType.SuctionDiffuser,
                            Names = new List<string>
                            {
                                "suction diffuser"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Equipment,
                            Names = new List<string>
                            {
                                "prv station"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Accessory,
                            Names = new List<string>
                            {
                                "ahu drop",
                                "pump drop"
                            }
                        },
                    }},
                    {RevitPartType.Pipe, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Pipe parts map to Accessory. No entry anywhere in this table yields
                            // Straight, so a straight run here can only come back as Accessory,
                            // Hanger, Ignore or None.
                            FormType = FormType.Accessory,
                            Names = null
                        }
                    }},
                    {RevitPartType.None, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // RevitPartType.None has its own key, so a part without a meaningful
                            // part type is still searched in the table. If its single entry
                            // matches, the result is Accessory rather than FormType.None.
                            FormType = FormType.Accessory,
                            Names = null
                        }
                    }},
                    {RevitPartType.StockLength, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // StockLength parts map to Offset, the same as FlexibleJoint and
                            // FireProtection.
                            FormType = FormType.Offset,
                            Names = null
                        }
                    }},
                    {RevitPartType.Valve2, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Valve2 maps to Accessory, unlike Valve (Tee) and Valve1 (Valve).
                            FormType = FormType.Accessory,
                            Names = null
                        }
                    }},
                    {RevitPartType.Disconnect, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Disconnect parts map to Accessory through this single keyword-free
                            // entry.
                            FormType = FormType.Accessory,
                            Names = null
                        }
                    }},
                    {RevitPartType.AnyFilter, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // AnyFilter parts map to Accessory. Only the hanger and ignore checks,
                            // which run earlier, can give them any other non-None result.
                            FormType = FormType.Accessory,
                            Names = null
                        }
                    }},
                    {RevitPartType.Breeches, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Breeches parts give Breeches, and this entry is the only place in
                            // the table that produces that form type.
                            FormType = FormType.Breeches,
                            Names = null
                        }
                    }},
                    {RevitPartType.FlatFlange, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // The first Flange entry comes before the ButtWeld entry, which also
                            // lists "flange". When a name matches both, Flange is returned. The
                            // last entry, with no keywords, closes the list.
                            FormType = FormType.Flange,
                            Names = new List<string>
                            {
                                "flange",
                                "flg",
                                "welding ferrule"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Joint,
                            Names = new List<string>
                            {
                                "weld gap",
                            }
                        },
                        new()
                        {
                            FormType = FormType.Coupling,
                            Names = new List<string>
                            {
                                "coupling",
                            }
                        },
                        new()
                        {
                            FormType = FormType.Adapter,
                            Names = new List<string>
                            {
                                "adapter",
                            }
                        },
                        new()
                        {
                            FormType = FormType.Joint,
                            Names = new List<string>
                            {
                                "engagementfix",
                            }
                        },
                        new()
                        {
                            FormType = FormType.ButtWeld,
                            Names = new List<string>
                            {
                                "buttweld",
                                "flange",
                            }
                        },
                        new()
                        {
                            FormType = FormType.Flange,
                            Names = null
                        }
                    }},
                    {RevitPartType.Transition, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Transition parts give Coupling. FormType.Transition itself comes
                            // only from the "transition" keyword entry at the top of the
                            // GroovedCouplingPipe list.
                            FormType = FormType.Coupling,
                            Names = null
                        }
                    }},
                    {RevitPartType.StaticSanitary, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // StaticSanitary maps to Accessory, while SIOSanitary has its own list
                            // of olet keyword entries. The two sanitary keys lead to unrelated
                            // results.
                            FormType = FormType.Accessory,
                            Names = null
                        }
                    }},
                    {RevitPartType.Sleeve, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Sleeve parts map to Accessory. The custom classifier in this class
                            // instead gives FormType.Sleeve to names matching "core", so the two
                            // classifiers disagree on sleeves.
                            FormType = FormType.Accessory,
                            Names = null
                        }
                    }},
                    {RevitPartType.SIOSanitary, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // The named entries here are tried before the final OLet entry, which
                            // has no keywords. A name that matches one of the named entries
                            // returns that more specific type first.
                            FormType = FormType.Sockolet,
                            Names = new List<string>
                            {
                                "sockolet"
                            }
                        },
                        new()
                        {
                            FormType = FormType.FishMouth,
                            Names = new List<string>
                            {
                                "fishmou"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Outlet,
                            Names = new List<string>
                            {
                                "outlet"
                            }
                        },
                        new()
                        {
                            FormType = FormType.PulledTee,
                            Names = new List<string>
                            {
                                "pulled tee"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Threadolet,
                            Names = new List<string>
                            {
                                "threadolet",
                                "thread-o-let",
                                "thread o-let",
                                "tol"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Weldolet,
                            Names = new List<string>
                            {
                                "weldolet",
                                "weld-o-let",
                                "weld o-let",
                                "wol"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Anvilet,
                            Names = new List<string>
                            {
                                "anvilet"
                            }
                        },
                        new()
                        {
                            FormType = FormType.OLet,
                            Names = null
                        },
                    }},
                    {RevitPartType.StubOut, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // StubOut parts give OLet, the same as the last, keyword-free entry
                            // under SIOSanitary. Here there are no named olet variants to try
                            // first.
                            FormType = FormType.OLet,
                            Names = null
                        }
                    }},
                    {RevitPartType.UComponent, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // UComponent parts map to Accessory through this one entry.
                            FormType = FormType.Accessory,
                            Names = null
                        }
                    }},
                    {RevitPartType.FabricationDimension, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // FabricationDimension parts map to Accessory. Any that match an
                            // ignore keyword, such as "setback", are returned as Ignore before the
                            // table is searched.
                            FormType = FormType.Accessory,
                            Names = null
                        }
                    }},
                    {RevitPartType.InsulationBlockOut, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // InsulationBlockOut parts map to Accessory through this single
                            // keyword-free entry.
                            FormType = FormType.Accessory,
                            Names = null
                        }
                    }},
                    {RevitPartType.Tap, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Tap parts give Tap. Tap and Tap2 are the only keys in the table that
                            // produce this form type.
                            FormType = FormType.Tap,
                            Names = null
                        }
                    }},
                    {RevitPartType.Tap2, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Tap2 repeats the Tap mapping with a separate definition object.
                            FormType = FormType.Tap,
                            Names = null
                        }
                    }},
                    {RevitPartType.Wye, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // The Wye entry is given 3 connectors and the Outlet entry 2, so the
                            // same family can map to different types by connector count. The Tee
                            // entry, with no keywords, is tried last.
                            FormType = FormType.Wye,
                            Names = new List<string>
                            {
                                "wye",
                                "lateral",
                                "sanitary"
                            },
                            ConnectorCount = 3
                        },
                        new()
                        {
                            FormType = FormType.Outlet,
                            Names = new List<string>
                            {
                                "outlet"
                            },
                            ConnectorCount = 2
                        },
                        new()
                        {
                            FormType = FormType.Tee,
                            Names = null
                        }
                    }},
                    {RevitPartType.Rod, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Rod parts map to Accessory. A rod whose "family: type" text matches
                            // the hanger keywords, for example "trapeze", is returned as Hanger by
                            // the first stage and never reaches this entry.
                            FormType = FormType.Accessory,
                            Names = null
                        }
                    }},
                    {RevitPartType.Universal_Testing, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Universal_Testing parts map to Accessory through this one entry.
                            FormType = FormType.Accessory,
                            Names = null
                        }
                    }},
                    {RevitPartType.Box, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Box parts map to Accessory through this one entry.
                            FormType = FormType.Accessory,
                            Names = null
                        }
                    }},
                    {RevitPartType.GroovedCouplingPipe, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // The Transition entry is placed ahead of the coupling entries, which
                            // also list "transition". The eccentric reducer entry is placed ahead
                            // of the concentric one. When a name matches both entries of a pair,
                            // the earlier one is returned. Reordering this list changes results.
                            FormType = FormType.Transition,
                            Names = new List<string>
                            {
                                "transition"
                            }
                        },
                        new()
                        {
                            FormType = FormType.ReducerEccentric,
                            Names = new List<string>
                            {
                                "eccentric",
                                "ecc red",
                                "ecc"
                            }
                        },
                        new()
                        {
                            FormType = FormType.ReducerConcentric,
                            Names = new List<string>
                            {
                                "reduc",
                                "increaser",
                                "cone",
                                "bellmouth",
                                "taper",
                                "eschuteon"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Coupling,
                            Names = new List<string>
                            {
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
                                "hub fitting"
                            },
                            RevitPartType = RevitPartType.Transition
                        },
                        new()
                        {
                            FormType = FormType.Bushing,    
                            Names = new List<string>
                            {
                                "bushing"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Coupling,
                            Names = new List<string>
                            {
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
                                "hub fitting"
                            },
                            RevitPartType = RevitPartType.Union
                        },
                        new()
                        {
                            FormType = FormType.Adapter,
                            Names = new List<string>
                            {
                                "adapter"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Union,
                            Names = new List<string>
                            {
                                "union"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Nipple,
                            Names = new List<string>
                            {
                                "nipple",
                                "pup",
                                "waterway"
                            }
                        },
                        new()
                        {
                            FormType = FormType.ButtWeld,
                            Names = new List<string>
                            {
                                "butt weld"
                            }
                        },
                        new()
                        {
                            FormType = FormType.FieldWeld,
                            Names = new List<string>
                            {
                                "field weld"
                            }
                        },
                        new()
                        {
                            FormType = FormType.ShopWeld,
                            Names = new List<string>
                            {
                                "shop weld"
                            }
                        },
                        new()
                        {
                            FormType = FormType.OrbitalWeld,
                            Names = new List<string>
                            {
                                "orbital weld"
                            }
                        },
                        new()
                        {
                            FormType = FormType.SocketWeld,
                            Names = new List<string>
                            {
                                "socket weld"
                            }
                        },
                        new()
                        {
                            FormType = FormType.BoltSet,
                            Names = new List<string>
                            {
                                "bolt set"
                            }
                        },
                        new()
                        {
                            FormType = FormType.ScrewSet,
                            Names = new List<string>
                            {
                                "screw set"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Solder,
                            Names = new List<string>
                            {
                                "solder"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Thread,
                            Names = new List<string>
                            {
                                "thread"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Bushing,
                            Names = new List<string>
                            {
                                "bushing"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Solvent,
                            Names = new List<string>
                            {
                                "solvent"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Flange,
                            Names = new List<string>
                            {
                                "flange",
                                "flg",
                                "welding ferrule"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Joint,
                            Names = new List<string>
                            {
                                "joint",
                                "weld"
                            }
                        },
                    }},
                    {RevitPartType.MajorValveOrGreenheck, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // MajorValveOrGreenheck and Valve1 are the only keys in the table that
                            // give FormType.Valve.
                            FormType = FormType.Valve,
                            Names = null
                        }
                    }},
                    {RevitPartType.Valve1, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Valve1 parts give Valve, which matches MajorValveOrGreenheck and
                            // differs from Valve (Tee) and Valve2 (Accessory).
                            FormType = FormType.Valve,
                            Names = null
                        }
                    }},
                    {RevitPartType.Adapter, new List<FormTypeDefinition>
                    {
                        new()
                        {
                            // Under the Adapter key, a name that matches "adapter" gives Adapter.
                            // Otherwise the keyword-free Wye entry is tried, so an adapter part
                            // without that keyword can come back as Wye.
                            FormType = FormType.Adapter,
                            Names = new List<string>
                            {
                                "adapter"
                            }
                        },
                        new()
                        {
                            FormType = FormType.Wye,
                            Names = null
                        }
                    }}
                };

                // This stamping runs once, inside the null check, right after the table is built.
                // Only properties of the definitions change, not the dictionary or the lists, so
                // assigning while enumerating does not throw. Because lookup later uses the same
                // key the entries were stamped with, the part type passed to IsEquivalentTo always
                // equals the entry's own RevitPartType.
                foreach (KeyValuePair<RevitPartType, List<FormTypeDefinition>> revitPartTypeDefinition in _quaretixRevitPartTypeFormTypeDefinitions)
                {
                    // The loop variable formType holds a FormTypeDefinition, not a FormType value.
                    // Setting its RevitPartType changes the cached object that every later call
                    // shares.
                    foreach (FormTypeDefinition formType in revitPartTypeDefinition.Value)
                    {
                        // Every definition in a list is stamped with the key it sits under. Any
                        // RevitPartType set in an initializer above is replaced here. The Cross
                        // entry under TubeNote ends up with TubeNote, not Cross. Both coupling
                        // entries under GroovedCouplingPipe end up with GroovedCouplingPipe. The
                        // accessory entry under Sphere ends up with Sphere, not MultiPort. To give
                        // an entry a different part type, it has to sit under that key.
                        formType.RevitPartType = revitPartTypeDefinition.Key;
                    }
                }
            }

            // ConnectorCount is set to 0 here, while the ignore entries below leave it unset. How
            // that value affects matching rests on IsEquivalentTo.
            FormTypeDefinition hangerDefinition = new()
            {
                FormType = FormType.Hanger,
                Names = new List<string>
                {
                    "hanger",
                    "clevis",
                    "roller",
                    "pipe roll",
                    "swivel",
                    "trapeze"
                },
                ConnectorCount = 0
            };

            // Unlike the part-type table, the hanger and ignore definitions are created again on
            // every call, not cached. They are checked for every part type, including types with
            // no key in the table.
            List<FormTypeDefinition> equipmentDefinitions = new()
            {
                new()
                {
                    // All three entries give Ignore, so the way the names are split among them
                    // does not change the result. "non-connector" also appears in the Sphere Joint
                    // entry, and because this list is searched first, Ignore is returned whenever
                    // this entry matches and the Sphere entry is never tried.
                    FormType = FormType.Ignore,
                    Names = new List<string>
                    {
                        "non-connector",
                        "sysqueconnect",
                    }
                },
                new()
                {
                    FormType = FormType.Ignore,
                    Names = new List<string>
                    {
                        "set back",
                        "setback"
                    }
                },
                new()
                {
                    FormType = FormType.Ignore,
                    Names = new List<string>
                    {
                        "FabPro_ReferencePoint",
                        "FabPro_SpoolId",
                        "FabPro_DistanceToGrid",
                        "FabPro_RollingOffsetBox",
                        "FabPro_FieldPoint",
                        "FabPro_Attachment",
                    }
                }
            };
            // This is the same list object as equipmentDefinitions, not a copy. Anything added to
            // either name is seen by the search below.
            List<FormTypeDefinition> formTypeDefinitions = equipmentDefinitions;
            

            // FormType.None doubles as "nothing matched yet". Each later stage runs only while the
            // result is still None. If a definition ever returned FormType.None, the next stage
            // would run as if no match had been found.
            FormType _FormType = FormType.None;
            // The text matched against is the family name, a colon and a space, then the type
            // name. Family "Pipe Hanger" with type "Clevis 2in" gives "Pipe Hanger: Clevis 2in". A
            // null family or type name is concatenated as an empty string, so a null family gives
            // ": Clevis 2in". The hanger check runs first, so a hanger keyword wins over both the
            // ignore list and the part-type table.
            if (hangerDefinition.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType))
            {
                // The constant Hanger is assigned here instead of hangerDefinition.FormType. The
                // two hold the same value, so changing one means changing the other too.
                _FormType = FormType.Hanger;
            }

            // This stage is skipped once the hanger check has set Hanger, so a name containing
            // both "clevis" and "setback" ends as Hanger, not Ignore, provided the hanger
            // definition matches it.
            if (_FormType == FormType.None)
            {
                // The ignore entries are checked before the part-type table. A name they match
                // returns FormType.Ignore whatever RevitPartType the part has. FirstOrDefault
                // returns the first entry that matches, so the order of this list decides which
                // entry is used.
                FormTypeDefinition? formTypeDefinition =
                    formTypeDefinitions.FirstOrDefault(p => p.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType));

                // A null here means no ignore entry matched, and the table search below takes
                // over.
                if (formTypeDefinition != null)
                {
                    // Every entry in this list holds Ignore, so this assignment always sets
                    // FormType.Ignore.
                    _FormType = formTypeDefinition.FormType;
                }
            }

            // Reached only when neither of the earlier stages matched. For a part typed Valve,
            // only the Valve list is searched: its one entry gives Tee if it matches, and
            // otherwise the result stays None.
            if (_FormType == FormType.None)
            {
                // A part type with no key in the table gives null here, and the method returns
                // FormType.None. Only the list for the part's own RevitPartType is searched, and
                // the first entry that matches wins.
                FormTypeDefinition? formTypeDefinition =
                    _quaretixRevitPartTypeFormTypeDefinitions.ContainsKey(revitPartType) ?
                        _quaretixRevitPartTypeFormTypeDefinitions[revitPartType]
                            .FirstOrDefault(p => p.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType)) :
                        null;

                // A null here leaves the result at None, which the method then returns unchanged.
                if (formTypeDefinition != null)
                {
                    // No table entry holds None, Hanger or Ignore, so a match at this stage always
                    // gives some other form type.
                    _FormType = formTypeDefinition.FormType;
                }
            }
            
            // Returns FormType.None when neither the hanger check, the ignore list nor the
            // part-type table matched.
            return _FormType;
        }
    }
}

/*
 * Assigns a FormType to a SysQue part by testing the text "familyName: typeName", the connector
 * count and the part category against ordered FormTypeDefinition entries, with
 * FormTypeDefinition.IsEquivalentTo deciding each single match. The static field
 * _sysqueRevitPartTypeFormTypeDefinitions is the only state kept between calls: a dictionary from
 * part category to its list of definitions, built on the first call and stamped so each definition
 * carries its own key. The ignore, equipment-piece and hanger definitions are made fresh on every
 * call and stay outside that dictionary. Control falls from group to group until one match returns
 * its FormType directly.
 */
using BradeLia.Common.Enumerations;
using System.Collections.Generic;
using System.Linq;

namespace Elements
{
    public static partial class FormTypes
    {
        /// <summary>
        /// Classifies one part by matching "familyName: typeName", its connector count and its part
        /// category against keyword definitions. The checks run in a fixed order: ignored helper
        /// parts, then inline equipment pieces, then hangers, then the list for the part's own
        /// category. The first definition that matches wins, so a part that fits several groups
        /// takes the type of the earliest one. It returns FormType.None when nothing matches.
        /// </summary>
        private static FormType GetFormTypeSysQue(string familyName, string typeName, int connectorCount, RevitPartType revitPartType)
        {
            // The category table is built once, on the first call, and kept in the static field.
            // Later calls reuse it, so changes to these lists take effect only after the process
            // restarts.
            if (_sysqueRevitPartTypeFormTypeDefinitions == null)
            {
                // Inside each category, entries are tried top to bottom and the first match is
                // used. Keyword entries must come before any entry with no Names, or that entry
                // would take the part first. For example, OLet is last under Fitting and Tee is
                // last under PipeWye. Whether an entry without Names matches every name depends on
                // FormTypeDefinition.IsEquivalentTo.
                _sysqueRevitPartTypeFormTypeDefinitions = new Dictionary<RevitPartType, List<FormTypeDefinition>>() {
                { RevitPartType.Accessory, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.BlindFlange, Names = new List<string> {"blind flange", "flange - blind"} },
                        new FormTypeDefinition { FormType = FormType.Cap, Names = new List<string> {"cap" } },
                        new FormTypeDefinition { FormType = FormType.Plug, Names = new List<string>{ "plug"} },
                        new FormTypeDefinition { FormType = FormType.StubEnd, Names = new List<string> { "stub end"} }
                    }
                },
                { RevitPartType.Cross, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Cross },
                    }
                },
                { RevitPartType.Elbow, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Elbow },
                    } },
                { RevitPartType.FabricationAccessory, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory, },
                    }
                },
                { RevitPartType.FabricationOffset, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Offset },
                    }
                },
                { RevitPartType.FabricationTee, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Tee },
                    }
                },
                { RevitPartType.FabricationTransition, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.ReducerConcentric },
                        new FormTypeDefinition { FormType = FormType.Elbow },
                    }
                },
                { RevitPartType.FabricationUnion, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Cross, RevitPartType = RevitPartType.Cross, Names = new List<string> { "cross", "double fixture tee", "double sanitary tee", "double-sanitary-tee", "double combination", "double fixture", "dbl fixture", "figure one", "double ty"} },
                        new FormTypeDefinition { FormType = FormType.Union },
                    }
                },
                { RevitPartType.GenericDampers, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Damper },
                    }
                },
                { RevitPartType.Multiport, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Elbow, Names = new List<string>{"bend", "elbow", "ell", "sweep", "dlfl"}, ConnectorCount = 2 },
                        new FormTypeDefinition { FormType = FormType.Wye, Names = new List<string>{"bend", "elbow", "ell", "sweep", "dlfl"}, ConnectorCount = 3 },
                        new FormTypeDefinition { FormType = FormType.Flange, Names = new List<string>{"flange", "flg", "welding ferrule"}},
                        new FormTypeDefinition { FormType = FormType.Threadolet, Names = new List<string>{ "thread-o-let"} },
                        new FormTypeDefinition { FormType = FormType.PulledTee, Names = new List<string>{ "pulled tee"} },
                    }
                },
                { RevitPartType.PipeCap, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Cap },
                    }
                },
                { RevitPartType.PipeComponent, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Equipment },
                    }
                },
                { RevitPartType.PipeFitting, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory },
                    }
                },
                { RevitPartType.PipePlaceholder, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory },
                    }
                },
                { RevitPartType.PipeStrap, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory },
                    }
                },
                { RevitPartType.Elbow90, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Elbow, ConnectorCount = 2 },
                        new FormTypeDefinition { FormType = FormType.Tee, ConnectorCount = 3 },
                        new FormTypeDefinition { FormType = FormType.Cross, ConnectorCount = 4 },
                    }
                },
                { RevitPartType.MiscGeoTransition, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Cross },
                    }
                },
                { RevitPartType.MiscElbow, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Elbow },
                    }
                },
                { RevitPartType.OtherGenericOther, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Tee },
                    }
                },
                { RevitPartType.OtherCross, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Cross },
                    }
                },
                { RevitPartType.OtherElbow, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Elbow },
                    }
                },
                { RevitPartType.OtherAccessory, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory },
                    }
                },
                { RevitPartType.OtherOffset, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Offset },
                    }
                },
                { RevitPartType.OtherTee, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Tee },
                    }
                },
                { RevitPartType.OtherTransition, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.ReducerConcentric },
                        new FormTypeDefinition { FormType = FormType.Union },
                    }
                },
                { RevitPartType.OtherBend, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Elbow },
                    }
                },
                { RevitPartType.GenericCross, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Cross },
                    }
                },
                { RevitPartType.GenericTee, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Tee },
                    }
                },
                { RevitPartType.GenericMultiPort, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.BoltSet, Names = new List<string>{"flange set"} },
                        new FormTypeDefinition { FormType = FormType.Flange, Names = new List<string>{"flange", "flg", "welding ferrule"} },
                        new FormTypeDefinition { FormType = FormType.Coupling, Names = new List<string>{"expansion", "dielectric transition", "coupling"} },
                        new FormTypeDefinition { FormType = FormType.Adapter, Names = new List<string>{"adapter"} },
                        new FormTypeDefinition { FormType = FormType.Union, Names = new List<string>{"union"} },
                        new FormTypeDefinition { FormType = FormType.ReturnBend, Names = new List<string>{"return"} },
                        new FormTypeDefinition { FormType = FormType.ShopWeld, Names = new List<string>{"weld", "Shop Weld"} },
                        new FormTypeDefinition { FormType = FormType.Joint, Names = new List<string>{"non-connector", "engagementfix"} },
                        new FormTypeDefinition { FormType = FormType.Elbow, Names = new List<string>{"bend", "elbow", "ell", "sweep", "dlfl"}, ConnectorCount = 2 },
                        new FormTypeDefinition { FormType = FormType.Wye, Names = new List<string>{"bend", "elbow", "ell", "sweep", "dlfl"}, ConnectorCount = 3 },
                        new FormTypeDefinition { FormType = FormType.Accessory, Names = new List<string>{"steam trap", "carrier", "air separator", "vacuum breaker", "meter", "petes plug", "pressure snubber", "thermowell", "accessory"}, RevitPartType = RevitPartType.MultiPort },
                    }
                },
                { RevitPartType.TubeAlternativeSettingJunction, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory },
                    }
                },
                { RevitPartType.OtherFiller, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Offset },
                    }
                },
                { RevitPartType.TubeAuxilaryLine, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory },
                    }
                },
                { RevitPartType.TubeHangers, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory },
                    }
                },
                { RevitPartType.TubePlacementJuncture, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory },
                    }
                },
                { RevitPartType.AdapterPlate, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Breeches },
                    }
                },
                { RevitPartType.FieldFacilitationFlange, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Flange, Names = new List<string>{"flange", "flg", "welding ferrule"} },
                        new FormTypeDefinition { FormType = FormType.Joint, Names = new List<string>{"weld gap"} },
                        new FormTypeDefinition { FormType = FormType.Coupling, Names = new List<string>{"coupling"} },
                        new FormTypeDefinition { FormType = FormType.Adapter, Names = new List<string>{"adapter"} },
                        new FormTypeDefinition { FormType = FormType.Joint, Names = new List<string>{"engagementfix"} },
                        new FormTypeDefinition { FormType = FormType.ButtWeld, Names = new List<string>{"buttweld", "flange"} },
                        new FormTypeDefinition { FormType = FormType.Flange },
                        new FormTypeDefinition { FormType = FormType.Coupling },
                    }
                },
                { RevitPartType.FieldFacilitationTransition, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory },
                    }
                },
                { RevitPartType.FieldFacilitationUnion, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory },
                    }
                },
                { RevitPartType.Fitting, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Sockolet, Names = new List<string>{"sockolet"} },
                        new FormTypeDefinition { FormType = FormType.FishMouth, Names = new List<string>{"fishmou"} },
                        new FormTypeDefinition { FormType = FormType.Outlet, Names = new List<string>{"outlet"} },
                        new FormTypeDefinition { FormType = FormType.PulledTee, Names = new List<string>{"pulled tee"} },
                        new FormTypeDefinition { FormType = FormType.Threadolet, Names = new List<string>{"threadolet", "thread-o-let", "thread o-let", "tol"} },
                        new FormTypeDefinition { FormType = FormType.Weldolet, Names = new List<string>{"weldolet", "weld-o-let", "weld o-let", "wol"} },
                        new FormTypeDefinition { FormType = FormType.Anvilet, Names = new List<string>{"anvilet"} },
                        new FormTypeDefinition { FormType = FormType.OLet },
                    }
                },
                { RevitPartType.GenericAccessory, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Anvilet, Names = new List<string>{"anvilet"} },
                        new FormTypeDefinition { FormType = FormType.Sockolet, Names = new List<string>{"sockolet"} },
                        new FormTypeDefinition { FormType = FormType.Outlet, Names = new List<string>{"outlet"} },
                        new FormTypeDefinition { FormType = FormType.PulledTee, Names = new List<string>{"pulled tee"} },
                        new FormTypeDefinition { FormType = FormType.Threadolet, Names = new List<string>{"threadolet", "thread-o-let", "thread o-let", "tol"} },
                        new FormTypeDefinition { FormType = FormType.Weldolet, Names = new List<string>{"weldolet", "weld-o-let", "weld o-let", "wol"} },
                        new FormTypeDefinition { FormType = FormType.OLet },
                    }
                },
                { RevitPartType.ImportSymbol, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory },
                    }
                },
                { RevitPartType.MultiPort, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory },
                    }
                },
                { RevitPartType.PipeAccessory, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Tap },
                    }
                },
                { RevitPartType.PipeBlind, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Tap },
                    }
                },
                { RevitPartType.PipeWye, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Wye, Names= new List<string>{ "wye", "lateral", "sanitary"} , ConnectorCount = 3 },
                        new FormTypeDefinition { FormType = FormType.Outlet, Names = new List<string>{"outlet"}, ConnectorCount = 2 },
                        new FormTypeDefinition { FormType = FormType.Tee },
                    }
                },
                { RevitPartType.PlaceholderFitting, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory },
                    }
                },
                { RevitPartType.SpecialtyLabel, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory },
                    }
                },
                { RevitPartType.SystemPartPlaceholder, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory },
                    }
                },
                { RevitPartType.Transition, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Transition, Names = new List<string>{"transition"} },
                        new FormTypeDefinition { FormType = FormType.ReducerEccentric, Names = new List<string>{"eccentric", "ecc red", "ecc" } },
                        new FormTypeDefinition { FormType = FormType.ReducerConcentric, Names = new List<string>{"reduc", "increaser", "cone", "bellmouth", "taper", "eschuteon"} },
                        new FormTypeDefinition { FormType = FormType.Coupling, Names = new List<string>{"coupling", "coupler", "cplg", "clamp", "gland", "expansion", "quickvic", "quick rigid", "transition", "marvel ring", "nip gxt", "transition band", "hose barb", "extension", "distributor end", "hose bibb", "cover ring", "band", "hub fitting"}, RevitPartType = RevitPartType.Transition },
                        new FormTypeDefinition { FormType = FormType.Bushing, Names = new List<string>{"bushing"} },
                        new FormTypeDefinition { FormType = FormType.Coupling, Names = new List<string>{"coupling", "coupler", "cplg", "clamp", "gland", "expansion", "quickvic", "quick rigid", "transition", "marvel ring", "nip gxt", "transition band", "hose barb", "extension", "distributor end", "hose bibb", "cover ring", "band", "hub fitting"}, RevitPartType = RevitPartType.Union },
                        new FormTypeDefinition { FormType = FormType.Adapter, Names = new List<string>{"adapter"} },
                        new FormTypeDefinition { FormType = FormType.Union, Names = new List<string>{"union"} },
                        new FormTypeDefinition { FormType = FormType.Nipple, Names = new List<string>{"nipple", "pup", "waterway"} },
                        new FormTypeDefinition { FormType = FormType.ButtWeld, Names = new List<string>{"butt weld"} },
                        new FormTypeDefinition { FormType = FormType.FieldWeld, Names = new List<string>{"field weld"} },
                        new FormTypeDefinition { FormType = FormType.ShopWeld, Names = new List<string>{"shop weld"} },
                        new FormTypeDefinition { FormType = FormType.OrbitalWeld, Names = new List<string>{"orbital weld"} },
                        new FormTypeDefinition { FormType = FormType.SocketWeld, Names = new List<string>{"socket weld"} },
                        new FormTypeDefinition { FormType = FormType.MigWeld, Names = new List<string>{"mig weld"} },
                        new FormTypeDefinition { FormType = FormType.Braze, Names = new List<string>{"braze"} },
                        new FormTypeDefinition { FormType = FormType.BoltSet, Names = new List<string>{"bolt set"} },
                        new FormTypeDefinition { FormType = FormType.ScrewSet, Names = new List<string>{"screw set"} },
                        new FormTypeDefinition { FormType = FormType.Solder, Names = new List<string>{"solder"} },
                        new FormTypeDefinition { FormType = FormType.Thread, Names = new List<string>{"thread"} },
                        new FormTypeDefinition { FormType = FormType.Bushing, Names = new List<string>{"bushing"} },
                        new FormTypeDefinition { FormType = FormType.Solvent, Names = new List<string>{"solvent"} },
                        new FormTypeDefinition { FormType = FormType.Flange, Names = new List<string>{"flange", "flg", "welding ferrule"} },
                        new FormTypeDefinition { FormType = FormType.Joint, Names = new List<string>{"joint", "weld"} },
                    }
                },
                { RevitPartType.GenericGauge, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Accessory, Names = new List<string>{"air separator", "steam trap", "thermometer", "thermowell"} },
                        new FormTypeDefinition { FormType = FormType.BoltSet, Names = new List<string>{"bolt set"} },
                        new FormTypeDefinition { FormType = FormType.Gauge, Names = new List<string>{"gauge", "guage"} },
                        new FormTypeDefinition { FormType = FormType.Strainer, Names = new List<string>{"strainer"} },
                        new FormTypeDefinition { FormType = FormType.Valve, Names = new List<string>{"valve", "vlv"} },
                    }
                },


                { RevitPartType.PipeTransition, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Transition, Names = new List<string>{"transition"} },
                        new FormTypeDefinition { FormType = FormType.ReducerEccentric, Names = new List<string>{"eccentric", "ecc red", "ecc" } },
                        new FormTypeDefinition { FormType = FormType.ReducerConcentric, Names = new List<string>{"reduc", "increaser", "cone", "bellmouth", "taper", "eschuteon"} },
                        new FormTypeDefinition { FormType = FormType.Coupling, Names = new List<string>{"coupling", "coupler", "cplg", "clamp", "gland", "expansion", "quickvic", "quick rigid", "transition", "marvel ring", "nip gxt", "transition band", "hose barb", "extension", "distributor end", "hose bibb", "cover ring", "band", "hub fitting"}, RevitPartType = RevitPartType.Transition },
                        new FormTypeDefinition { FormType = FormType.Bushing, Names = new List<string>{"bushing"} },
                        new FormTypeDefinition { FormType = FormType.Coupling, Names = new List<string>{"coupling", "coupler", "cplg", "clamp", "gland", "expansion", "quickvic", "quick rigid", "transition", "marvel ring", "nip gxt", "transition band", "hose barb", "extension", "distributor end", "hose bibb", "cover ring", "band", "hub fitting"}, RevitPartType = RevitPartType.Union },
                        new FormTypeDefinition { FormType = FormType.Adapter, Names = new List<string>{"adapter"} },
                        new FormTypeDefinition { FormType = FormType.Union, Names = new List<string>{"union"} },
                        new FormTypeDefinition { FormType = FormType.Nipple, Names = new List<string>{"nipple", "pup", "waterway"} },
                        new FormTypeDefinition { FormType = FormType.ButtWeld, Names = new List<string>{"butt weld"} },
                        new FormTypeDefinition { FormType = FormType.FieldWeld, Names = new List<string>{"field weld"} },
                        new FormTypeDefinition { FormType = FormType.ShopWeld, Names = new List<string>{"shop weld"} },
                        new FormTypeDefinition { FormType = FormType.OrbitalWeld, Names = new List<string>{"orbital weld"} },
                        new FormTypeDefinition { FormType = FormType.SocketWeld, Names = new List<string>{"socket weld"} },
                        new FormTypeDefinition { FormType = FormType.MigWeld, Names = new List<string>{"mig weld"} },
                        new FormTypeDefinition { FormType = FormType.Braze, Names = new List<string>{"braze"} },
                        new FormTypeDefinition { FormType = FormType.BoltSet, Names = new List<string>{"bolt set"} },
                        new FormTypeDefinition { FormType = FormType.ScrewSet, Names = new List<string>{"screw set"} },
                        new FormTypeDefinition { FormType = FormType.Solder, Names = new List<string>{"solder"} },
                        new FormTypeDefinition { FormType = FormType.Thread, Names = new List<string>{"thread"} },
                        new FormTypeDefinition { FormType = FormType.Bushing, Names = new List<string>{"bushing"} },
                        new FormTypeDefinition { FormType = FormType.Solvent, Names = new List<string>{"solvent"} },
                        new FormTypeDefinition { FormType = FormType.Flange, Names = new List<string>{"flange", "flg", "welding ferrule"} },
                        new FormTypeDefinition { FormType = FormType.Joint, Names = new List<string>{"joint", "weld"} },
                    }
                },
                { RevitPartType.Valve, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Valve},
                    }
                },
                { RevitPartType.MechanicalEquipment, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Valve},
                    }
                },
                { RevitPartType.Union, new List<FormTypeDefinition>
                    {
                        new FormTypeDefinition { FormType = FormType.Valve},
                    }
                },
                };

                // Every definition's RevitPartType is overwritten here with the key of the list
                // that holds it. Values set inside the initializers above are replaced, for
                // example Cross under FabricationUnion, MultiPort under GenericMultiPort, and
                // Transition or Union on the two Coupling entries. After this loop, each
                // definition carries the category it is filed under.
                foreach (var revitPartTypeDefinition in _sysqueRevitPartTypeFormTypeDefinitions)
                {
                    // Each list is walked in place, so the assignment below changes the same
                    // definition objects the dictionary holds and later lookups read. The whole
                    // initializer runs before the field is assigned, so if it throws (a key added
                    // twice makes Dictionary.Add throw), the field stays null and the next call
                    // tries the build again.
                    foreach (var formTypeDefinition in revitPartTypeDefinition.Value)
                    {
                        // The caller's revitPartType is used both to pick a list from the table
                        // and as the argument to IsEquivalentTo. After this assignment the two
                        // always agree inside a category list, whatever IsEquivalentTo does with
                        // the definition's own RevitPartType. The ignore, equipment and hanger
                        // definitions further down are not in the dictionary, so this loop never
                        // touches them and they keep whatever RevitPartType their initializers
                        // give, which is none.
                        formTypeDefinition.RevitPartType = revitPartTypeDefinition.Key;
                    }
                }
            }

            // Helper and marker parts are checked first, so they resolve to Ignore even if their
            // names also contain equipment, hanger or fitting keywords. These lists are rebuilt on
            // every call, unlike the cached category table.
            var sysqueTransitionFormTypes = new List<FormTypeDefinition>
            {
                new FormTypeDefinition { FormType = FormType.Ignore, Names = new List<string>{"non-connector", "sysqueconnect", "set back", "setback" } },
                new FormTypeDefinition { FormType = FormType.Ignore, Names = new List<string>{"FabPro_ReferencePoint", "FabPro_SpoolId", "FabPro_DistanceToGrid", "FabPro_RollingOffsetBox", "FabPro_FieldPoint", "FabPro_Attachment" } },
            }; 

            // Hangers are checked after equipment pieces. A name that contains both an equipment
            // keyword and a hanger keyword therefore resolves to the equipment type.
            var sysqueHangerFormType = new FormTypeDefinition { FormType = FormType.Hanger, Names = new List<string> {"hanger", "clevis", "pipe roll", "riser clamp", "roller", "roll support", "swivel", "trapeze" } };

            // Equipment pieces are checked before hangers and before the category table. A name
            // such as "flange" or "weld" therefore resolves here first, whatever the part's
            // category. The order of entries matters: "flex connector" is tried before the broader
            // "connector", and "joint"/"weld" is last so that the specific weld types listed above
            // match before the general one.
            var sysqueEquipmentPieceFormTypes = new List<FormTypeDefinition>
            {
                new FormTypeDefinition { FormType = FormType.Valve, Names = new List<string>{"valve", "vlv", "bfv"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.StubEnd, Names = new List<string>{"stub end"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.Accessory, Names = new List<string>{"air separator", "meter", "thermowell", "expansion joint"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.Strainer, Names = new List<string>{"strainer"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.CircuitSetter, Names = new List<string>{"circuit setter"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.SuctionDiffuser, Names = new List<string>{"suction diffuser"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.FlexConnector, Names = new List<string>{"flex connector", "flexible hose", "flex", "connector"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.Flange, Names = new List<string>{"flanged", "flange", "flg", "welding ferrule"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.Gasket, Names = new List<string>{"gasket"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.Sleeve, Names = new List<string>{ "sleeve"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.ButtWeld, Names = new List<string>{"butt weld"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.FieldWeld, Names = new List<string>{"field weld"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.ShopWeld, Names = new List<string>{"shop weld"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.OrbitalWeld, Names = new List<string>{"orbital weld"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.SocketWeld, Names = new List<string>{"socket weld"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.MigWeld, Names = new List<string>{"mig weld"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.Braze, Names = new List<string>{"braze"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.BoltSet, Names = new List<string>{"bolt set", "boltset"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.ScrewSet, Names = new List<string>{"screw set"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.Solder, Names = new List<string>{"solder"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.Thread, Names = new List<string>{"thread"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.Bushing, Names = new List<string>{"bushing"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.Solvent, Names = new List<string>{"solvent"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.Joint, Names = new List<string>{"joint", "weld"}, ConnectorCount = 0 },
                
                new FormTypeDefinition { FormType = FormType.Point, Names = new List<string>{"point", "atom"}, ConnectorCount = 0 },
                new FormTypeDefinition { FormType = FormType.Stanchion, Names = new List<string>{"stanchion"}, ConnectorCount = 0 },
            };

            // This is the result when no group matches, including a category that has no entry in
            // the table.
            var formType = FormType.None;

            // The name tested is the family and type joined with ": ". For example, family "Valve"
            // and type "2in" give "Valve: 2in".
            var formTypeDef = sysqueTransitionFormTypes.FirstOrDefault(p => p.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType));
            // FirstOrDefault returns null when no ignore entry passes IsEquivalentTo, so reaching
            // the next group depends on this check. The joined name is rebuilt inside each lambda
            // call rather than once per method call. The cached table is always built before this
            // point, so even the first call that ends here pays for the full table build.
            if (formTypeDef != null)
            {
                // Both ignore entries carry FormType.Ignore, so any match in this group returns
                // Ignore. Which of the two entries matched makes no difference to the result.
                return formTypeDef.FormType;
            }

            // Each equipment entry is evaluated with its own ConnectorCount of 0. How that value
            // is compared with the part's connector count is decided by IsEquivalentTo.
            formTypeDef = sysqueEquipmentPieceFormTypes.FirstOrDefault(p => p.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType));
            // The first equipment entry that matches wins. If a name satisfies both the Valve
            // entry and the Flange entry, Valve is returned because it is listed first. Moving an
            // entry up or down this list therefore changes the result for names that fit several
            // entries.
            if (formTypeDef != null)
            {
                // Returning here ends the search before the hanger definition and the category
                // table are consulted. A keyword added to the equipment list can therefore take
                // over parts that used to resolve through their category list.
                return formTypeDef.FormType;
            }

            // This runs only when neither the ignore list nor the equipment list matched.
            if (sysqueHangerFormType.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType))
            {
                // The constant returned here duplicates sysqueHangerFormType.FormType rather than
                // reading it. If the hanger definition is changed to another FormType, this line
                // must change too, or the definition's FormType has no effect on the result.
                return FormType.Hanger;
            }

            // A category missing from the table yields null here and falls through to None, with
            // no exception. The category list is searched in its declared order, so only the first
            // matching entry counts.
            var formTypeDefinitions = _sysqueRevitPartTypeFormTypeDefinitions.ContainsKey(revitPartType) ? _sysqueRevitPartTypeFormTypeDefinitions[revitPartType].FirstOrDefault(p => p.IsEquivalentTo(familyName + ": " + typeName, connectorCount, revitPartType)) : null;
            // For the category lists, order inside each list still decides the result. The three
            // Elbow90 entries differ only in ConnectorCount (2, 3 and 4), so that value is all
            // that can separate Elbow, Tee and Cross in that category. In FieldFacilitationFlange,
            // a name that fits both the Flange keywords and the ButtWeld keywords gets Flange,
            // because Flange is listed first. The ContainsKey test keeps the indexer from throwing
            // KeyNotFoundException for a category with no list.
            if (formTypeDefinitions != null)
            {
                // Only the FormType leaves the method. The cached definition object stays inside
                // the table and is never handed to the caller, so later calls see it unchanged.
                return formTypeDefinitions.FormType;
            }

            // This is FormType.None, because every earlier match returns directly.
            return formType;
        }
    }
}

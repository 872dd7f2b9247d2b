/*
 * Moves tier values from one set of hanger parameters, found by fixed GUIDs, to the matching
 * parameters in PropDefs.BIMPro when going from 0.0.6 to 0.0.7, and copies them the other way on
 * rollback. Two dictionaries drive both directions, each key being the 0.0.6 parameter and each
 * value its 0.0.7 counterpart. Text values are read with AsString and bool values with AsInteger.
 * Each direction collects the parameters it copies from and deletes them in one Document.Delete
 * call after every copy is done. It then writes the settings to the hanger through
 * HangerParametersUtils.SetHangerProperties.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using BradeLia.Revit.PropertyData;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Compatibility.Updaters
{
    [Export(typeof(ICompatibilityUpdater))]
    internal class CompatibilityUpdater_0_0_6 : ICompatibilityUpdater
    {
        public int Order => 6;
        public string FromVersion => "0.0.6";
        public string ToVersion => "0.0.7";
        public bool IsImportant => true;

        public void Update(DirectShape hanger, HangerSettings hangerSettings)
        {
            // The guard means a hanger already at 0.0.7 keeps its parameters; nothing is copied or
            // deleted again.
            if (!hangerSettings.Version.Equals(this.ToVersion))
            {
                hangerSettings.Version = this.ToVersion;

                // Ids from both loops are gathered here so that deletion waits until every value
                // has been read.
                var idsOfParametersToDelete = new List<ElementId>();
                foreach (var parameters in textParametersToUpdate)
                {
                    // Each pair is looked up on the hanger; either side may be absent and then
                    // gives null.
                    var oldParameter = hanger.get_Parameter(parameters.Key);
                    var newParameter = hanger.get_Parameter(parameters.Value);

                    // An old parameter that exists is marked for deletion whether or not its value
                    // could be copied, for example when the new parameter is missing.
                    if (oldParameter != null)
                        idsOfParametersToDelete.Add(oldParameter.Id);

                    // The HasValue check stops an empty old parameter from overwriting the new
                    // one. The value is copied as a string, including for the length and offset
                    // entries.
                    if (oldParameter != null && newParameter != null && oldParameter.HasValue)
                        newParameter.Set(oldParameter.AsString());
                }

                // Same pattern as the text loop, for the five invert flags.
                foreach (var parameters in boolParametersToUpdate)
                {
                    var oldParameter = hanger.get_Parameter(parameters.Key);
                    var newParameter = hanger.get_Parameter(parameters.Value);

                    if (oldParameter != null)
                        idsOfParametersToDelete.Add(oldParameter.Id);

                    // Yes/no values are copied as the integers Revit stores them as, so 1 stays 1
                    // and 0 stays 0.
                    if (oldParameter != null && newParameter != null && oldParameter.HasValue)
                        newParameter.Set(oldParameter.AsInteger());
                }

                // Deleting only after both loops keeps every old parameter readable while values
                // are copied.
                hanger.Document.Delete(idsOfParametersToDelete);
                HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
            }
        }

        public void Rollback(DirectShape hanger, HangerSettings hangerSettings)
        {
            // Rollback has no version guard and runs the same steps with the roles swapped: the
            // new parameters are read and then deleted.
            hangerSettings.Version = this.FromVersion;

            var idsOfParametersToDelete = new List<ElementId>();
            // Keys are still the old parameters and values the new ones; only the direction of the
            // copy changes.
            foreach (var parameters in textParametersToUpdate)
            {
                var oldParameter = hanger.get_Parameter(parameters.Key);
                var newParameter = hanger.get_Parameter(parameters.Value);

                // Every new parameter found is marked for deletion, even one without a value.
                if (newParameter != null)
                    idsOfParametersToDelete.Add(newParameter.Id);

                // The copy depends on newParameter.HasValue, so an old parameter that is empty is
                // still restored from the new one.
                if (oldParameter != null && newParameter != null && newParameter.HasValue)
                    oldParameter.Set(newParameter.AsString());
            }

            foreach (var parameters in boolParametersToUpdate)
            {
                var oldParameter = hanger.get_Parameter(parameters.Key);
                var newParameter = hanger.get_Parameter(parameters.Value);

                if (newParameter != null)
                    idsOfParametersToDelete.Add(newParameter.Id);

                // Bool values come back as integers, mirroring the Update loop.
                if (oldParameter != null && newParameter != null && newParameter.HasValue)
                    oldParameter.Set(newParameter.AsInteger());
            }

            // All collected ids of new parameters are deleted together before the settings are
            // written.
            hanger.Document.Delete(idsOfParametersToDelete);
            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
        }

        /// <summary>
        /// Maps each 0.0.6 text parameter GUID to its 0.0.7 parameter in 35 pairs. These cover the
        /// description, both extensions, length, offset, name and clamps for tiers 1 to 5.
        /// </summary>
        private Dictionary<Guid, Guid> textParametersToUpdate = new Dictionary<Guid, Guid>()
        {
            { new Guid("1a4bd9a3-6824-4e4f-8eae-c9f987a9d0fb"), PropDefs.BIMPro.m_hanger_tier_1_description.Guid },
            { new Guid("81d45d1c-fbe8-425c-a64d-c66d5caf44d5"), PropDefs.BIMPro.m_hanger_tier_2_description.Guid },
            { new Guid("47809755-89f3-4604-ae7d-8dd3790b4c5b"), PropDefs.BIMPro.m_hanger_tier_3_description.Guid },
            { new Guid("c9257f79-65d7-40e1-9acc-1ceb3b15d0aa"), PropDefs.BIMPro.m_hanger_tier_4_description.Guid },
            { new Guid("f18c5f98-fdcd-4e1c-918d-07ce4d93107e"), PropDefs.BIMPro.m_hanger_tier_5_description.Guid },
            { new Guid("431f6955-499f-4e33-aac9-ef939fd11e81"), PropDefs.BIMPro.m_hanger_tier_1_extension_1.Guid },
            { new Guid("80f79b83-9020-48cc-80b7-deea4119f0e1"), PropDefs.BIMPro.m_hanger_tier_2_extension_1.Guid },
            { new Guid("45b5116e-6d62-4dae-a639-45eaef555825"), PropDefs.BIMPro.m_hanger_tier_3_extension_1.Guid },
            { new Guid("171da623-bc49-4edf-af2f-39db083e0386"), PropDefs.BIMPro.m_hanger_tier_4_extension_1.Guid },
            { new Guid("5c2afa3f-bd81-4e6f-aa20-46672fb9bcbb"), PropDefs.BIMPro.m_hanger_tier_5_extension_1.Guid },
            { new Guid("02866565-5468-4bfb-96ae-4824d60f81b6"), PropDefs.BIMPro.m_hanger_tier_1_extension_2.Guid },
            { new Guid("4517d616-133b-4d9c-9e02-71ff8f98b9d3"), PropDefs.BIMPro.m_hanger_tier_2_extension_2.Guid },
            { new Guid("6c6b1f52-a6a0-4b02-933e-61014a817040"), PropDefs.BIMPro.m_hanger_tier_3_extension_2.Guid },
            { new Guid("85e50037-708b-45c8-af01-9668b426d18d"), PropDefs.BIMPro.m_hanger_tier_4_extension_2.Guid },
            { new Guid("50fd8733-b397-484f-8f4b-386b0d50ea6a"), PropDefs.BIMPro.m_hanger_tier_5_extension_2.Guid },
            { new Guid("80128659-8edb-4365-9d7e-1190ac409e58"), PropDefs.BIMPro.m_hanger_tier_1_length.Guid },
            { new Guid("744a9bcf-dbac-492f-94f9-f45d190375df"), PropDefs.BIMPro.m_hanger_tier_2_length.Guid },
            { new Guid("ed074070-14dc-4052-a645-00772afef965"), PropDefs.BIMPro.m_hanger_tier_3_length.Guid },
            { new Guid("349c0508-f6cd-4f56-ad3a-4f2cccc9921a"), PropDefs.BIMPro.m_hanger_tier_4_length.Guid },
            { new Guid("3a757ce9-f2c9-48d8-9c98-e44105c89b43"), PropDefs.BIMPro.m_hanger_tier_5_length.Guid },
            { new Guid("2507b9f5-6c73-405f-8762-e0395d151351"), PropDefs.BIMPro.m_hanger_tier_1_offset.Guid },
            { new Guid("450aa431-2ef5-46b8-9350-b609a447aa8d"), PropDefs.BIMPro.m_hanger_tier_2_offset.Guid },
            { new Guid("97b49421-dbc4-4aa5-a146-5d894de31238"), PropDefs.BIMPro.m_hanger_tier_3_offset.Guid },
            { new Guid("5285691b-50a0-4bbf-83e9-4c7fc5ad289b"), PropDefs.BIMPro.m_hanger_tier_4_offset.Guid },
            { new Guid("f3a5966a-1bbe-4f54-ba7e-2abad6a83b8f"), PropDefs.BIMPro.m_hanger_tier_5_offset.Guid },
            { new Guid("c877902d-90ee-4047-81bb-a3dbcee3289f"), PropDefs.BIMPro.m_hanger_tier_1_name.Guid },
            { new Guid("768deab3-6a94-45c2-872f-868d1cda4f3d"), PropDefs.BIMPro.m_hanger_tier_2_name.Guid },
            { new Guid("ea29dce0-ff08-4fd9-b3cd-9249d652368c"), PropDefs.BIMPro.m_hanger_tier_3_name.Guid },
            { new Guid("6ee1261b-5182-40db-9064-45830cb64330"), PropDefs.BIMPro.m_hanger_tier_4_name.Guid },
            { new Guid("080ed7ed-3396-499e-997b-e05e2cc26cd6"), PropDefs.BIMPro.m_hanger_tier_5_name.Guid },
            { new Guid("fdb3ebc0-3c5b-4c4c-a555-1ac3f8c14e3d"), PropDefs.BIMPro.m_hanger_tier_1_clamps.Guid },
            { new Guid("5774798d-f533-4058-b6a5-4409226fbb6b"), PropDefs.BIMPro.m_hanger_tier_2_clamps.Guid },
            { new Guid("515bbb3b-cc40-42a2-9167-acc1351a71a9"), PropDefs.BIMPro.m_hanger_tier_3_clamps.Guid },
            { new Guid("6e751d86-c132-43a4-9acf-d1c7e40e3e0d"), PropDefs.BIMPro.m_hanger_tier_4_clamps.Guid },
            { new Guid("44eefd36-2786-44a8-b548-86b36982ba5b"), PropDefs.BIMPro.m_hanger_tier_5_clamps.Guid }
        };

        /// <summary>
        /// Maps the 0.0.6 invert flags of tiers 1 to 5 to their 0.0.7 parameters; these five pairs
        /// are copied as integers.
        /// </summary>
        public Dictionary<Guid, Guid> boolParametersToUpdate = new Dictionary<Guid, Guid>()
        {
            { new Guid("387373c5-1101-44ae-969f-f0fead6a70b0"), PropDefs.BIMPro.m_hanger_tier_1_invert.Guid },
            { new Guid("ec4c77d1-b965-4e6d-b38e-d87b340a1a95"), PropDefs.BIMPro.m_hanger_tier_2_invert.Guid }, 
            { new Guid("fba612e2-3bbb-49a8-bb14-0f61a5321258"), PropDefs.BIMPro.m_hanger_tier_3_invert.Guid },
            { new Guid("6cb43e01-4d54-4cc8-846f-31122e216210"), PropDefs.BIMPro.m_hanger_tier_4_invert.Guid },
            { new Guid("abdde9dd-92a6-450c-a81b-555d51b47bf3"), PropDefs.BIMPro.m_hanger_tier_5_invert.Guid }
        };

    }
}

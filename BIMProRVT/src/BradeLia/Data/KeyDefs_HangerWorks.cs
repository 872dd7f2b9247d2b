/*
 * Declares the keys for hanger and support families under one nested class, in two kinds:
 * shared-parameter keys built with a constructor from a GUID string and a name, and
 * family-parameter keys converted from a name string alone. Groupings.HangerWorksSharedParamGuids
 * reflects over this class and keeps the GUID of every public static property typed exactly
 * KeyDefinition_SharedParam_HangerWorks, so the first kind feeds that set and the second never
 * does. Several family-key texts repeat other keys' texts, so a name text is not unique across the
 * class.
 */
namespace BradeLia.Data
{

    internal static partial class KeyDefs
    {
        #region "HangerWorks Hanger and Support Families"
        /// <summary>
        /// All members are public static get-only auto-properties, which the BindingFlags.Public |
        /// BindingFlags.Static scan in Groupings needs; a member made internal or turned into a
        /// field would drop out of that set without any compile error.
        /// </summary>
        internal static class HangerWorks
        {
            #region "SharedParameters"

            /// <summary>
            /// Anchor1Visibility and Anchor2Visibility are shared keys, each with its own GUID; the
            /// family keys Anchor1 and Anchor2 further down carry only the names "Anchor 1" and
            /// "Anchor 2".
            /// </summary>
            public static KeyDefinition_SharedParam_HangerWorks Anchor1Visibility { get; } = new KeyDefinition_SharedParam_HangerWorks("a50dc1a8-12ec-4a01-9f28-8ad5e8582db1", "Anchor 1 Visibility");
            public static KeyDefinition_SharedParam_HangerWorks Anchor2Visibility { get; } = new KeyDefinition_SharedParam_HangerWorks("d1ca53c0-2efb-44b0-b689-95882f442805", "Anchor 2 Visibility");
            /// <summary>
            /// The text is just "DCR"; the family keys below hold qualified forms such as "Bending
            /// DCR" and "Hanger DCR" by name only, while this is the only DCR key with a GUID.
            /// </summary>
            public static KeyDefinition_SharedParam_HangerWorks DCR { get; } = new KeyDefinition_SharedParam_HangerWorks("d403b023-b4ed-4ce8-9fc9-536dcb3c7e08", "DCR");
            /// <summary>
            /// From here through TotalWeight every name text ends in " BRATERIO" while the property
            /// name does not, so the key's text and its property name differ; the entries above,
            /// and those from Anchor1Elevation on, have no suffix.
            /// </summary>
            public static KeyDefinition_SharedParam_HangerWorks FillWeight { get; } = new KeyDefinition_SharedParam_HangerWorks("1c156396-7a9d-4df8-aa52-9200558c25e2", "Fill Weight BRATERIO");
            /// <summary>
            /// The Fill, Insulation, Lining and Part weights each have an Override key with its own
            /// GUID; FillWeightPerLength and TotalWeight have none.
            /// </summary>
            public static KeyDefinition_SharedParam_HangerWorks FillWeightOverride { get; } = new KeyDefinition_SharedParam_HangerWorks("1f159462-f62f-45b2-ad69-755b3465ae5b", "Fill Weight Override BRATERIO");
            public static KeyDefinition_SharedParam_HangerWorks FillWeightPerLength { get; } = new KeyDefinition_SharedParam_HangerWorks("39fac4b1-eb43-4d0d-b4c8-23d3f53c893a", "Fill Weight Per Length BRATERIO");
            public static KeyDefinition_SharedParam_HangerWorks HangerSpacingResult { get; } = new KeyDefinition_SharedParam_HangerWorks("49e11d97-44e8-40f2-8c19-4a5851cf22b6", "Hanger Spacing Result BRATERIO");
            public static KeyDefinition_SharedParam_HangerWorks HangerSpacingRule { get; } = new KeyDefinition_SharedParam_HangerWorks("ce17674b-676d-43b9-8097-7dc7feb9a5a6", "Hanger Spacing Rule BRATERIO");
            public static KeyDefinition_SharedParam_HangerWorks InsulationWeight { get; } = new KeyDefinition_SharedParam_HangerWorks("7c1647f9-6d11-4728-993c-76e90c3003a7", "Insulation Weight BRATERIO");
            public static KeyDefinition_SharedParam_HangerWorks InsulationWeightOverride { get; } = new KeyDefinition_SharedParam_HangerWorks("86ec860e-ac77-444e-a74f-b1a27e13593c", "Insulation Weight Override BRATERIO");
            public static KeyDefinition_SharedParam_HangerWorks LiningWeight { get; } = new KeyDefinition_SharedParam_HangerWorks("9a7e7002-c6aa-4e08-94ab-3226d385c5c3", "Lining Weight BRATERIO");
            public static KeyDefinition_SharedParam_HangerWorks LiningWeightOverride { get; } = new KeyDefinition_SharedParam_HangerWorks("0b6c7ca1-5759-4c51-810c-0e4c59d51b02", "Lining Weight Override BRATERIO");
            /// <summary>
            /// LoadResult is a shared key, while GravityLoad, SeismicLongitudinalLoad and
            /// SeismicTransverseLoad below are name-only family keys.
            /// </summary>
            public static KeyDefinition_SharedParam_HangerWorks LoadResult { get; } = new KeyDefinition_SharedParam_HangerWorks("74164c42-dbe3-4ff4-a35c-f93afa4d8b54", "Load Result BRATERIO");
            /// <summary>
            /// MaterialSpecification is unrelated to the FabPart Specification key in Class; the
            /// two are different definition types.
            /// </summary>
            public static KeyDefinition_SharedParam_HangerWorks MaterialSpecification { get; } = new KeyDefinition_SharedParam_HangerWorks("f3f0fb0b-9c8f-48c9-b2af-346e25152a5f", "Material Specification BRATERIO");
            public static KeyDefinition_SharedParam_HangerWorks PartWeight { get; } = new KeyDefinition_SharedParam_HangerWorks("2f2f8805-ab9b-4c27-80b7-7d73e70095a5", "Part Weight BRATERIO");
            public static KeyDefinition_SharedParam_HangerWorks PartWeightOverride { get; } = new KeyDefinition_SharedParam_HangerWorks("72d5814f-7ffe-4ee5-81ba-1635f03f13f8", "Part Weight Override BRATERIO");
            /// <summary>
            /// The four seismic factors (Amplification, Importance, Overstrength, Response
            /// Modification) are separate shared keys; SeismicSupports further down is another
            /// shared key, without the suffix.
            /// </summary>
            public static KeyDefinition_SharedParam_HangerWorks SeismicAmplificationFactor { get; } = new KeyDefinition_SharedParam_HangerWorks("4ebac75a-3f67-462b-860e-ca9c83d5cf10", "Seismic Amplification Factor BRATERIO");
            public static KeyDefinition_SharedParam_HangerWorks SeismicImportanceFactor { get; } = new KeyDefinition_SharedParam_HangerWorks("88b3652c-c7fb-48b1-8cb6-26af36ea56b7", "Seismic Importance Factor BRATERIO");
            public static KeyDefinition_SharedParam_HangerWorks SeismicOverstrengthFactor { get; } = new KeyDefinition_SharedParam_HangerWorks("172ab931-3a6d-46c6-934a-b3190dbf7392", "Seismic Overstrength Factor BRATERIO");
            public static KeyDefinition_SharedParam_HangerWorks SeismicResponseModificationFactor { get; } = new KeyDefinition_SharedParam_HangerWorks("3362a36a-4559-451e-a21f-8a32efb6a6bf", "Seismic Response Modification Factor BRATERIO");
            public static KeyDefinition_SharedParam_HangerWorks TotalWeight { get; } = new KeyDefinition_SharedParam_HangerWorks("2e21d6a5-b48c-4119-9e0e-05420ee9c02c", "Total Weight BRATERIO");
            /// <summary>
            /// Anchor elevations are numbered 1 to 2 and attachment elevations 1 to 5, the same
            /// counts as the Anchor and Attachment family keys below.
            /// </summary>
            public static KeyDefinition_SharedParam_HangerWorks Anchor1Elevation { get; } = new KeyDefinition_SharedParam_HangerWorks("655e297f-f0bf-4413-b4f0-efdb3e37408e", "Anchor 1 Elevation");
            public static KeyDefinition_SharedParam_HangerWorks Anchor2Elevation { get; } = new KeyDefinition_SharedParam_HangerWorks("440908ac-907e-4ee0-8e14-ab93db553fec", "Anchor 2 Elevation");
            /// <summary>
            /// "Attachment 1 Elevation" to "Attachment 5 Elevation" are shared keys, while
            /// "Attachment 1" to "Attachment 5", without "Elevation", are family keys further down.
            /// </summary>
            public static KeyDefinition_SharedParam_HangerWorks Attachment1Elevation { get; } = new KeyDefinition_SharedParam_HangerWorks("5dca53e7-1a2f-48eb-bf6a-0415192c74f2", "Attachment 1 Elevation");
            public static KeyDefinition_SharedParam_HangerWorks Attachment2Elevation { get; } = new KeyDefinition_SharedParam_HangerWorks("3ae0c2be-1e7a-4a9d-b9d0-2f8919e79608", "Attachment 2 Elevation");
            public static KeyDefinition_SharedParam_HangerWorks Attachment3Elevation { get; } = new KeyDefinition_SharedParam_HangerWorks("85d00acd-eb35-41b5-a189-197c043cd9f3", "Attachment 3 Elevation");
            public static KeyDefinition_SharedParam_HangerWorks Attachment4Elevation { get; } = new KeyDefinition_SharedParam_HangerWorks("b65c0672-a814-4b70-9a1f-bb6eb37e98ab", "Attachment 4 Elevation");
            public static KeyDefinition_SharedParam_HangerWorks Attachment5Elevation { get; } = new KeyDefinition_SharedParam_HangerWorks("1eb50415-ad55-47db-b483-3ea9dcce9317", "Attachment 5 Elevation");
            /// <summary>
            /// The text "Prefab ID" has a space that the property name drops.
            /// </summary>
            public static KeyDefinition_SharedParam_HangerWorks PrefabID { get; } = new KeyDefinition_SharedParam_HangerWorks("fad94f3b-64bb-4dd1-922d-93ba5b084fc5", "Prefab ID");
            public static KeyDefinition_SharedParam_HangerWorks SeismicSupports { get; } = new KeyDefinition_SharedParam_HangerWorks("6dee7bdb-66ec-4ed1-abaa-52ffee62a9c0", "Seismic Supports");
            /// <summary>
            /// Support 1 and Support 2 each get body, coupling, stiffener and cut-length keys here;
            /// the family keys BodyQuantity1, CouplingQuantity1 and StiffenerQuantity1, and their 2
            /// forms, hold the very same texts, so each of those names exists both as a GUID-backed
            /// shared key and as a name-only family key.
            /// </summary>
            public static KeyDefinition_SharedParam_HangerWorks Support1BodyQuantity { get; } = new KeyDefinition_SharedParam_HangerWorks("165608b2-6c91-46a0-922a-436d3a7b36bd", "Support 1 Body Quantity");
            public static KeyDefinition_SharedParam_HangerWorks Support1CouplingQuantity { get; } = new KeyDefinition_SharedParam_HangerWorks("dd8ace5a-dae5-4127-8784-0afbff1bb7db", "Support 1 Coupling Quantity");
            /// <summary>
            /// Support1CutLength and Support2CutLength have no family-key twin; the family section
            /// has Strap and Attachment cut lengths instead.
            /// </summary>
            public static KeyDefinition_SharedParam_HangerWorks Support1CutLength { get; } = new KeyDefinition_SharedParam_HangerWorks("543014b7-f1ce-4371-8875-8fa2244a4af4", "Support 1 Cut Length");
            public static KeyDefinition_SharedParam_HangerWorks Support1StiffenerQuantity { get; } = new KeyDefinition_SharedParam_HangerWorks("72c3ef84-fbce-44e5-abdb-8cef83d50aa3", "Support 1 Stiffener Quantity");
            public static KeyDefinition_SharedParam_HangerWorks Support2BodyQuantity { get; } = new KeyDefinition_SharedParam_HangerWorks("94f75c21-158d-4df1-a5fc-afd978047b17", "Support 2 Body Quantity");
            public static KeyDefinition_SharedParam_HangerWorks Support2CouplingQuantity { get; } = new KeyDefinition_SharedParam_HangerWorks("6a03f816-19db-4dd6-8bb0-f683417afecf", "Support 2 Coupling Quantity");
            public static KeyDefinition_SharedParam_HangerWorks Support2CutLength { get; } = new KeyDefinition_SharedParam_HangerWorks("adb11dde-adf4-4e83-b45c-2973c25faf3c", "Support 2 Cut Length");
            public static KeyDefinition_SharedParam_HangerWorks Support2StiffenerQuantity { get; } = new KeyDefinition_SharedParam_HangerWorks("0fba1b1a-7668-4617-8f44-d1a130e93549", "Support 2 Stiffener Quantity");
            /// <summary>
            /// SupportSpan ("Support Span") is distinct from the family key CalculatedSupportSpan
            /// ("Calculated Support Span").
            /// </summary>
            public static KeyDefinition_SharedParam_HangerWorks SupportSpan { get; } = new KeyDefinition_SharedParam_HangerWorks("1fd3fc89-70ec-472e-928d-d89f02df408d", "Support Span");

            #endregion

            #region "Family Parameters"

            /// <summary>
            /// Each family key is converted from its name text alone, with no GUID, and is typed
            /// KeyDefinition_Family_HangerWorks, so none of them enter
            /// Groupings.HangerWorksSharedParamGuids.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks AdditionalMaterialLength { get; } = (KeyDefinition_Family_HangerWorks)"Additional Material Length";
            public static KeyDefinition_Family_HangerWorks AdditionalSupportMaterialLength { get; } = (KeyDefinition_Family_HangerWorks)"Additional Support Material Length";
            /// <summary>
            /// Anchor 1 and Anchor 2 each get a base key plus Shear and Tension keys; Support 1 and
            /// Support 2 further down follow a like pattern with Compression, Tension and Offset
            /// from End of Attachment.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks Anchor1 { get; } = (KeyDefinition_Family_HangerWorks)"Anchor 1";
            public static KeyDefinition_Family_HangerWorks Anchor1Shear { get; } = (KeyDefinition_Family_HangerWorks)"Anchor 1 Shear";
            public static KeyDefinition_Family_HangerWorks Anchor1Tension { get; } = (KeyDefinition_Family_HangerWorks)"Anchor 1 Tension";
            public static KeyDefinition_Family_HangerWorks Anchor2 { get; } = (KeyDefinition_Family_HangerWorks)"Anchor 2";
            public static KeyDefinition_Family_HangerWorks Anchor2Shear { get; } = (KeyDefinition_Family_HangerWorks)"Anchor 2 Shear";
            public static KeyDefinition_Family_HangerWorks Anchor2Tension { get; } = (KeyDefinition_Family_HangerWorks)"Anchor 2 Tension";
            /// <summary>
            /// AnchorSupportOffset and AnchorSupportRecessDepth are unnumbered, while
            /// SupportRecessIntoAnchor1Depth and SupportRecessIntoAnchor2Depth further down are per
            /// anchor.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks AnchorSupportOffset { get; } = (KeyDefinition_Family_HangerWorks)"Anchor Support Offset";
            public static KeyDefinition_Family_HangerWorks AnchorSupportRecessDepth { get; } = (KeyDefinition_Family_HangerWorks)"Anchor Support Recess Depth";
            /// <summary>
            /// Attachment 1 to 5 match the five Attachment Elevation shared keys above;
            /// LowerHardwareType and UpperHardwareType further down reuse the texts "Attachment 1"
            /// and "Attachment 2".
            /// </summary>
            public static KeyDefinition_Family_HangerWorks Attachment1 { get; } = (KeyDefinition_Family_HangerWorks)"Attachment 1";
            public static KeyDefinition_Family_HangerWorks Attachment2 { get; } = (KeyDefinition_Family_HangerWorks)"Attachment 2";
            public static KeyDefinition_Family_HangerWorks Attachment3 { get; } = (KeyDefinition_Family_HangerWorks)"Attachment 3";
            public static KeyDefinition_Family_HangerWorks Attachment4 { get; } = (KeyDefinition_Family_HangerWorks)"Attachment 4";
            public static KeyDefinition_Family_HangerWorks Attachment5 { get; } = (KeyDefinition_Family_HangerWorks)"Attachment 5";
            /// <summary>
            /// One Facing Down key per attachment, numbered 1 to 5 like the attachments themselves.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks Attachment1FacingDown { get; } = (KeyDefinition_Family_HangerWorks)"Attachment 1 Facing Down";
            public static KeyDefinition_Family_HangerWorks Attachment2FacingDown { get; } = (KeyDefinition_Family_HangerWorks)"Attachment 2 Facing Down";
            public static KeyDefinition_Family_HangerWorks Attachment3FacingDown { get; } = (KeyDefinition_Family_HangerWorks)"Attachment 3 Facing Down";
            public static KeyDefinition_Family_HangerWorks Attachment4FacingDown { get; } = (KeyDefinition_Family_HangerWorks)"Attachment 4 Facing Down";
            public static KeyDefinition_Family_HangerWorks Attachment5FacingDown { get; } = (KeyDefinition_Family_HangerWorks)"Attachment 5 Facing Down";
            /// <summary>
            /// AttachmentCutLength pairs with AttachmentCutRoundingIncrement on the next line;
            /// SupportCutRoundingIncrement further down is the support counterpart of that
            /// increment.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks AttachmentCutLength { get; } = (KeyDefinition_Family_HangerWorks)"Attachment Cut Length";
            public static KeyDefinition_Family_HangerWorks AttachmentCutRoundingIncrement { get; } = (KeyDefinition_Family_HangerWorks)"Attachment Cut Rounding Increment";
            public static KeyDefinition_Family_HangerWorks AttachmentElevationToClampTop { get; } = (KeyDefinition_Family_HangerWorks)"Attachment Elevation to Clamp Top";
            /// <summary>
            /// Bending, Compression, Deflection, Shear and Tension each come as a base key plus
            /// Capacity, DCR and Demand keys, e.g. "Bending", "Bending Capacity", "Bending DCR",
            /// "Bending Demand"; Capacity and Demand also exist unqualified.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks Bending { get; } = (KeyDefinition_Family_HangerWorks)"Bending";
            public static KeyDefinition_Family_HangerWorks BendingCapacity { get; } = (KeyDefinition_Family_HangerWorks)"Bending Capacity";
            public static KeyDefinition_Family_HangerWorks BendingDCR { get; } = (KeyDefinition_Family_HangerWorks)"Bending DCR";
            public static KeyDefinition_Family_HangerWorks BendingDemand { get; } = (KeyDefinition_Family_HangerWorks)"Bending Demand";
            /// <summary>
            /// BodyQuantity holds "Body Quantity"; the 1 and 2 forms hold "Support 1 Body Quantity"
            /// and "Support 2 Body Quantity", the same texts as the shared keys
            /// Support1BodyQuantity and Support2BodyQuantity.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks BodyQuantity { get; } = (KeyDefinition_Family_HangerWorks)"Body Quantity";
            public static KeyDefinition_Family_HangerWorks BodyQuantity1 { get; } = (KeyDefinition_Family_HangerWorks)"Support 1 Body Quantity";
            public static KeyDefinition_Family_HangerWorks BodyQuantity2 { get; } = (KeyDefinition_Family_HangerWorks)"Support 2 Body Quantity";
            public static KeyDefinition_Family_HangerWorks BottomOfSupportMinimumExtension { get; } = (KeyDefinition_Family_HangerWorks)"Bottom of Support Minimum Extension";
            public static KeyDefinition_Family_HangerWorks BraceType { get; } = (KeyDefinition_Family_HangerWorks)"Brace Type";
            /// <summary>
            /// Calculated Support 1 Length, 2 Length and Span are name-only keys; only the span has
            /// a shared counterpart, SupportSpan, and its text differs.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks CalculatedSupport1Length { get; } = (KeyDefinition_Family_HangerWorks)"Calculated Support 1 Length";
            public static KeyDefinition_Family_HangerWorks CalculatedSupport2Length { get; } = (KeyDefinition_Family_HangerWorks)"Calculated Support 2 Length";
            public static KeyDefinition_Family_HangerWorks CalculatedSupportSpan { get; } = (KeyDefinition_Family_HangerWorks)"Calculated Support Span";
            /// <summary>
            /// Capacity and Demand (further down) are the unqualified forms of the per-action
            /// Capacity and Demand keys.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks Capacity { get; } = (KeyDefinition_Family_HangerWorks)"Capacity";
            public static KeyDefinition_Family_HangerWorks ClampDiameter { get; } = (KeyDefinition_Family_HangerWorks)"Clamp Diameter";
            public static KeyDefinition_Family_HangerWorks ClampHeight { get; } = (KeyDefinition_Family_HangerWorks)"Clamp Height";
            public static KeyDefinition_Family_HangerWorks ClampThickness { get; } = (KeyDefinition_Family_HangerWorks)"Clamp Thickness";
            public static KeyDefinition_Family_HangerWorks Compression { get; } = (KeyDefinition_Family_HangerWorks)"Compression";
            public static KeyDefinition_Family_HangerWorks CompressionCapacity { get; } = (KeyDefinition_Family_HangerWorks)"Compression Capacity";
            public static KeyDefinition_Family_HangerWorks CompressionDCR { get; } = (KeyDefinition_Family_HangerWorks)"Compression DCR";
            public static KeyDefinition_Family_HangerWorks CompressionDemand { get; } = (KeyDefinition_Family_HangerWorks)"Compression Demand";
            /// <summary>
            /// Cost, HangerCost and SupportCost are three separate name keys; FieldLabor and
            /// ShopLabor further down are the labor keys.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks Cost { get; } = (KeyDefinition_Family_HangerWorks)"Cost";
            /// <summary>
            /// CouplingQuantity follows the BodyQuantity pattern: an unnumbered "Coupling Quantity"
            /// plus numbered forms whose texts equal the shared coupling keys.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks CouplingQuantity { get; } = (KeyDefinition_Family_HangerWorks)"Coupling Quantity";
            public static KeyDefinition_Family_HangerWorks CouplingQuantity1 { get; } = (KeyDefinition_Family_HangerWorks)"Support 1 Coupling Quantity";
            public static KeyDefinition_Family_HangerWorks CouplingQuantity2 { get; } = (KeyDefinition_Family_HangerWorks)"Support 2 Coupling Quantity";
            public static KeyDefinition_Family_HangerWorks Deflection { get; } = (KeyDefinition_Family_HangerWorks)"Deflection";
            public static KeyDefinition_Family_HangerWorks DeflectionCapacity { get; } = (KeyDefinition_Family_HangerWorks)"Deflection Capacity";
            public static KeyDefinition_Family_HangerWorks DeflectionDCR { get; } = (KeyDefinition_Family_HangerWorks)"Deflection DCR";
            public static KeyDefinition_Family_HangerWorks DeflectionDemand { get; } = (KeyDefinition_Family_HangerWorks)"Deflection Demand";
            /// <summary>
            /// The three DeflectionRatioDenominator keys hold texts without "Denominator":
            /// "Deflection Ratio Capacity", "Deflection Ratio DCR" and, for Demand, plain
            /// "Deflection Ratio".
            /// </summary>
            public static KeyDefinition_Family_HangerWorks DeflectionRatioDenominatorCapacity { get; } = (KeyDefinition_Family_HangerWorks)"Deflection Ratio Capacity";
            public static KeyDefinition_Family_HangerWorks DeflectionRatioDenominatorDCR { get; } = (KeyDefinition_Family_HangerWorks)"Deflection Ratio DCR";
            /// <summary>
            /// Unlike every other Demand key, this text has no " Demand" ending, so searching the
            /// texts for "Demand" will not find it.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks DeflectionRatioDenominatorDemand { get; } = (KeyDefinition_Family_HangerWorks)"Deflection Ratio";
            public static KeyDefinition_Family_HangerWorks Demand { get; } = (KeyDefinition_Family_HangerWorks)"Demand";
            public static KeyDefinition_Family_HangerWorks DoubleStrut { get; } = (KeyDefinition_Family_HangerWorks)"Double Strut";
            public static KeyDefinition_Family_HangerWorks FieldLabor { get; } = (KeyDefinition_Family_HangerWorks)"Field Labor";
            public static KeyDefinition_Family_HangerWorks FirstStiffenerFromStrutEdge { get; } = (KeyDefinition_Family_HangerWorks)"First Stiffener from Strut Edge";
            public static KeyDefinition_Family_HangerWorks FlangeHeight { get; } = (KeyDefinition_Family_HangerWorks)"Flange Height";
            public static KeyDefinition_Family_HangerWorks GravityLoad { get; } = (KeyDefinition_Family_HangerWorks)"Gravity Load";
            public static KeyDefinition_Family_HangerWorks GrippleProductCode { get; } = (KeyDefinition_Family_HangerWorks)"Gripple Product Code";
            public static KeyDefinition_Family_HangerWorks HangerAssemblyID { get; } = (KeyDefinition_Family_HangerWorks)"Hanger Assembly ID";
            public static KeyDefinition_Family_HangerWorks HangerCost { get; } = (KeyDefinition_Family_HangerWorks)"Hanger Cost";
            /// <summary>
            /// HangerDCR, InteractionDCR and SupportBraceDCR are further DCR keys outside the
            /// Capacity, DCR and Demand groups.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks HangerDCR { get; } = (KeyDefinition_Family_HangerWorks)"Hanger DCR";
            /// <summary>
            /// Hangers and SupportedStraights are the only family keys whose text ends in "
            /// BRATERIO", which their property names lack.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks Hangers { get; } = (KeyDefinition_Family_HangerWorks)"Hangers BRATERIO";
            public static KeyDefinition_Family_HangerWorks HeadRoom { get; } = (KeyDefinition_Family_HangerWorks)"Head Room";
            public static KeyDefinition_Family_HangerWorks InteractionDCR { get; } = (KeyDefinition_Family_HangerWorks)"Interaction DCR";
            public static KeyDefinition_Family_HangerWorks Locked { get; } = (KeyDefinition_Family_HangerWorks)"Locked";
            /// <summary>
            /// LowerHardwareType holds "Attachment 1", the same text as Attachment1 above, so two
            /// properties give keys with one text, and changing one string leaves the other as it
            /// was.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks LowerHardwareType { get; } = (KeyDefinition_Family_HangerWorks)"Attachment 1";
            /// <summary>
            /// Mark and TypeComments (further down) share their wording with the BuiltInRevit Mark
            /// and TypeComments keys, which identify parameters by number; these carry the name
            /// text instead.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks Mark { get; } = (KeyDefinition_Family_HangerWorks)"Mark";
            /// <summary>
            /// MaterialThickness also names a FabPart member key in Class and sits beside
            /// BuiltInRevit.Material_Thickness; each of the three is a different definition type.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks MaterialThickness { get; } = (KeyDefinition_Family_HangerWorks)"Material Thickness";
            public static KeyDefinition_Family_HangerWorks OffsetOverride { get; } = (KeyDefinition_Family_HangerWorks)"Offset Override";
            public static KeyDefinition_Family_HangerWorks PointVisibility { get; } = (KeyDefinition_Family_HangerWorks)"Point Visibility";
            public static KeyDefinition_Family_HangerWorks ProfileHeight { get; } = (KeyDefinition_Family_HangerWorks)"Profile Height";
            /// <summary>
            /// RodSpan is separate from the shared SupportSpan and from the family
            /// CalculatedSupportSpan.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks RodSpan { get; } = (KeyDefinition_Family_HangerWorks)"Rod Span";
            /// <summary>
            /// SeismicLongitudinalLoad and SeismicTransverseLoad are name-only, while the seismic
            /// factor keys are shared keys with GUIDs.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks SeismicLongitudinalLoad { get; } = (KeyDefinition_Family_HangerWorks)"Seismic Longitudinal Load";
            public static KeyDefinition_Family_HangerWorks SeismicTransverseLoad { get; } = (KeyDefinition_Family_HangerWorks)"Seismic Transverse Load";
            public static KeyDefinition_Family_HangerWorks Shear { get; } = (KeyDefinition_Family_HangerWorks)"Shear";
            public static KeyDefinition_Family_HangerWorks ShearCapacity { get; } = (KeyDefinition_Family_HangerWorks)"Shear Capacity";
            public static KeyDefinition_Family_HangerWorks ShearDCR { get; } = (KeyDefinition_Family_HangerWorks)"Shear DCR";
            public static KeyDefinition_Family_HangerWorks ShearDemand { get; } = (KeyDefinition_Family_HangerWorks)"Shear Demand";
            public static KeyDefinition_Family_HangerWorks ShopLabor { get; } = (KeyDefinition_Family_HangerWorks)"Shop Labor";
            /// <summary>
            /// ShowZoneOfInfluence3D holds "Zone of Influence 3D"; the "Show" in the property name
            /// is not in the text.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks ShowZoneOfInfluence3D { get; } = (KeyDefinition_Family_HangerWorks)"Zone of Influence 3D";
            /// <summary>
            /// StiffenerQuantity repeats the quantity pattern; FirstStiffenerFromStrutEdge above is
            /// the single stiffener position key.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks StiffenerQuantity { get; } = (KeyDefinition_Family_HangerWorks)"Stiffener Quantity";
            public static KeyDefinition_Family_HangerWorks StiffenerQuantity1 { get; } = (KeyDefinition_Family_HangerWorks)"Support 1 Stiffener Quantity";
            public static KeyDefinition_Family_HangerWorks StiffenerQuantity2 { get; } = (KeyDefinition_Family_HangerWorks)"Support 2 Stiffener Quantity";
            /// <summary>
            /// Strap 1, Strap 2 and an unnumbered Strap Cut Length are three separate keys beside
            /// AttachmentCutLength; support cut lengths exist only as the shared Support1CutLength
            /// and Support2CutLength.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks Strap1CutLength { get; } = (KeyDefinition_Family_HangerWorks)"Strap 1 Cut Length";
            public static KeyDefinition_Family_HangerWorks Strap2CutLength { get; } = (KeyDefinition_Family_HangerWorks)"Strap 2 Cut Length";
            public static KeyDefinition_Family_HangerWorks StrapCutLength { get; } = (KeyDefinition_Family_HangerWorks)"Strap Cut Length";
            /// <summary>
            /// Support1 and Support2 hold "Support 1" and "Support 2", texts distinct from the
            /// Support N quantity and cut-length texts.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks Support1 { get; } = (KeyDefinition_Family_HangerWorks)"Support 1";
            public static KeyDefinition_Family_HangerWorks Support1Compression { get; } = (KeyDefinition_Family_HangerWorks)"Support 1 Compression";
            public static KeyDefinition_Family_HangerWorks Support1OffsetFromEndOfAttachment { get; } = (KeyDefinition_Family_HangerWorks)"Support 1 Offset from End of Attachment";
            public static KeyDefinition_Family_HangerWorks Support1Tension { get; } = (KeyDefinition_Family_HangerWorks)"Support 1 Tension";
            public static KeyDefinition_Family_HangerWorks Support2 { get; } = (KeyDefinition_Family_HangerWorks)"Support 2";
            public static KeyDefinition_Family_HangerWorks Support2Compression { get; } = (KeyDefinition_Family_HangerWorks)"Support 2 Compression";
            public static KeyDefinition_Family_HangerWorks Support2OffsetFromEndOfAttachment { get; } = (KeyDefinition_Family_HangerWorks)"Support 2 Offset from End of Attachment";
            public static KeyDefinition_Family_HangerWorks Support2Tension { get; } = (KeyDefinition_Family_HangerWorks)"Support 2 Tension";
            /// <summary>
            /// SupportBottomOffset and OffsetOverride are separate offsets; AnchorSupportOffset
            /// above is a third.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks SupportBottomOffset { get; } = (KeyDefinition_Family_HangerWorks)"Support Bottom Offset";
            public static KeyDefinition_Family_HangerWorks SupportBraceDCR { get; } = (KeyDefinition_Family_HangerWorks)"Support Brace DCR";
            public static KeyDefinition_Family_HangerWorks SupportCost { get; } = (KeyDefinition_Family_HangerWorks)"Support Cost";
            public static KeyDefinition_Family_HangerWorks SupportCutRoundingIncrement { get; } = (KeyDefinition_Family_HangerWorks)"Support Cut Rounding Increment";
            public static KeyDefinition_Family_HangerWorks SupportedStraights { get; } = (KeyDefinition_Family_HangerWorks)"Supported Straights BRATERIO";
            /// <summary>
            /// The text capitalises "To" in "Support Elevation To Clamp Top", while
            /// AttachmentElevationToClampTop uses a lower-case "to", so the two texts differ in
            /// case as well as in their first word.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks SupportElevationToClampTop { get; } = (KeyDefinition_Family_HangerWorks)"Support Elevation To Clamp Top";
            /// <summary>
            /// Recess depths come per anchor (1 and 2) and for the clamp; AnchorSupportRecessDepth
            /// above is the unnumbered form.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks SupportRecessIntoAnchor1Depth { get; } = (KeyDefinition_Family_HangerWorks)"Support Recess Into Anchor 1 Depth";
            public static KeyDefinition_Family_HangerWorks SupportRecessIntoAnchor2Depth { get; } = (KeyDefinition_Family_HangerWorks)"Support Recess Into Anchor 2 Depth";
            public static KeyDefinition_Family_HangerWorks SupportRecessIntoClamp { get; } = (KeyDefinition_Family_HangerWorks)"Support Recess Into Clamp";
            public static KeyDefinition_Family_HangerWorks Tension { get; } = (KeyDefinition_Family_HangerWorks)"Tension";
            public static KeyDefinition_Family_HangerWorks TensionCapacity { get; } = (KeyDefinition_Family_HangerWorks)"Tension Capacity";
            public static KeyDefinition_Family_HangerWorks TensionDCR { get; } = (KeyDefinition_Family_HangerWorks)"Tension DCR";
            public static KeyDefinition_Family_HangerWorks TensionDemand { get; } = (KeyDefinition_Family_HangerWorks)"Tension Demand";
            /// <summary>
            /// TopElevationOfRod is unnumbered, while TopOfRod1 and TopOfRod2 hold "Top of Rod 1"
            /// and "Top of Rod 2".
            /// </summary>
            public static KeyDefinition_Family_HangerWorks TopElevationOfRod { get; } = (KeyDefinition_Family_HangerWorks)"Top Elevation of Rod";
            public static KeyDefinition_Family_HangerWorks TopOfRod1 { get; } = (KeyDefinition_Family_HangerWorks)"Top of Rod 1";
            public static KeyDefinition_Family_HangerWorks TopOfRod2 { get; } = (KeyDefinition_Family_HangerWorks)"Top of Rod 2";
            public static KeyDefinition_Family_HangerWorks TradeSize { get; } = (KeyDefinition_Family_HangerWorks)"Trade Size";
            public static KeyDefinition_Family_HangerWorks TypeComments { get; } = (KeyDefinition_Family_HangerWorks)"Type Comments";
            public static KeyDefinition_Family_HangerWorks UpperBraceOffsetCalculation { get; } = (KeyDefinition_Family_HangerWorks)"Upper Brace Offset Calculation";
            /// <summary>
            /// UpperHardwareType holds "Attachment 2", the same text as Attachment2 above,
            /// mirroring LowerHardwareType.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks UpperHardwareType { get; } = (KeyDefinition_Family_HangerWorks)"Attachment 2";
            public static KeyDefinition_Family_HangerWorks VerticalSupportAngle { get; } = (KeyDefinition_Family_HangerWorks)"Vertical Support Angle";
            /// <summary>
            /// Weight is a name-only family key; the weight shared keys above all end in "
            /// BRATERIO", and Class.FabPart.Weight names a FabricationPart member.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks Weight { get; } = (KeyDefinition_Family_HangerWorks)"Weight";
            /// <summary>
            /// ZoneOfInfluenceRadius holds "Rod Zone of Influence Radius", whose "Rod" is absent
            /// from the property name; ZoneOfInfluenceRadius1 and 2 keep the plain "Zone of
            /// Influence Radius N" texts.
            /// </summary>
            public static KeyDefinition_Family_HangerWorks ZoneOfInfluenceRadius { get; } = (KeyDefinition_Family_HangerWorks)"Rod Zone of Influence Radius";
            public static KeyDefinition_Family_HangerWorks ZoneOfInfluenceRadius1 { get; } = (KeyDefinition_Family_HangerWorks)"Zone of Influence Radius 1";
            public static KeyDefinition_Family_HangerWorks ZoneOfInfluenceRadius2 { get; } = (KeyDefinition_Family_HangerWorks)"Zone of Influence Radius 2";
            #endregion
        }

        #endregion
    }
}

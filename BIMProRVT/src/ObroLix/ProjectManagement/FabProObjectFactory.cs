/*
 * Turns Revit family instances that stand for missing fabrication items into FabProObject records.
 * GetMissingItemFabProObjects filters the instances and reads their stored parameters (CID,
 * serialized connectors and dimensions, material, weight, names). From these it derives sizes and
 * a form type, then hands off to CreateMissingItemCut, CreateMissingItemJoint or
 * CreateMissingItemMaterial. The three builders share the same fill steps; Cut also records end
 * preps, and each logs different text on failure. The caller then stamps identity, assembly and
 * fixed classification fields on the result, while a factory instance only wires an element pool
 * into its base and caches hanger attachment families.
 */
namespace ObroLix.ProjectManagement
{
    using Autodesk.Revit.DB;
    using ObroLix.Hangers;
    using BradeLia.Common.Enumerations;
    using BradeLia.Controllers;
    using BradeLia.Fab.Authentication;
    using BradeLia.Geometry;
    using BradeLia.Logging;
    using BradeLia.Revit;
    using BradeLia.Revit.ElementDistillation;
    using BradeLia.Revit.Extensions;
    using ZalraVel.Data;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Revit_Core.Controllers;
    
    using Creation = global::Creation;

    /// <summary>
    /// Factory bound to a BIMProElementPool; the static missing-item methods need no instance and
    /// work only from the Revit elements passed to them.
    /// </summary>
    class FabProObjectFactory : Creation.IFabProObjectFactory
    {
        /// <summary>
        /// Builds a pool over the document with a null element list and routes through the pool
        /// constructor below, so the attachment lookup runs for both constructors.
        /// </summary>
        public FabProObjectFactory(Document doc, Creation.FabProObjectSettings settings)
            : this(new HELPERS.Creation.BIMProElementPool(doc, (List<Element>)null), settings)
        {

        }

        /// <summary>
        /// Hanger attachment instances keyed by string, as returned by
        /// HangerHelpers.GetHangerAttachments. The empty dictionary from the initializer holds only
        /// until the constructor body replaces it.
        /// </summary>
        internal Dictionary<string, FamilyInstance> AttachmentFamilies { get; private set; } = new Dictionary<string, FamilyInstance>();

        public FabProObjectFactory(HELPERS.Creation.BIMProElementPool elementPool, Creation.FabProObjectSettings settings)
            : base(elementPool, settings)
        {
            // ElementPool is read after the base constructor has run; the as-cast gives null if it
            // is not a BIMProElementPool, and the lookup then receives a null data pool.
            AttachmentFamilies = HangerHelpers.GetHangerAttachments(elementPool.Doc, (ElementPool as HELPERS.Creation.BIMProElementPool)?.ElementDataPool);
        }

        /// <summary>
        /// Builds one FabProObject per qualifying instance. Instances that fail the filter or whose
        /// builder returns null are skipped, so the result can be shorter than the input and is
        /// empty for an empty list. Builders catch their own exceptions, but a parse error in this
        /// loop, such as in the UniqueId split, escapes and aborts the whole call.
        /// </summary>
        internal static List<FabProObject> GetMissingItemFabProObjects(List<FamilyInstance> missingItems)
        {
            var fabElements = new List<FabProObject>();
            foreach (var missingItem in missingItems)
            {
                // Only Generic Model instances of the FabPro_MissingItem family qualify; the null
                // checks come first so a null element or category is skipped instead of throwing.
                if (missingItem != null &&
                    missingItem.Category != null &&
                    missingItem.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_GenericModel &&
                    missingItem.Symbol.FamilyName == "FabPro_MissingItem")
                {
                    // -1 stands for a missing CID parameter; it matches none of the hanger cases
                    // below and is passed as is to the form type lookup.
                    int CID = -1;
                    var CidParameter = missingItem.LookupParameter("CID");
                    if (CidParameter != null)
                    {
                        CID = CidParameter.AsInteger();
                    }
                    // Each missing parameter leaves its default (empty list, empty string, false
                    // or 0.0), so an item with few parameters still yields an object.
                    var connectors = new List<CadConnectorModel>();
                    Parameter connectorsParameter = missingItem.LookupParameter("Connectors");
                    if (connectorsParameter != null)
                    {
                        // Connectors are stored as one serialized string on the instance and
                        // rebuilt into models here; their count feeds the form type and each one
                        // becomes a ConnectorData in the builder.
                        connectors = CadConnectorModel.DeSerializeMany(connectorsParameter.AsString());
                    }
                    var dimensions = new List<ValueModel>();
                    Parameter dimensionsParameter = missingItem.LookupParameter("Dimensions");
                    if (dimensionsParameter != null)
                    {
                        dimensions = ValueModel.DeSerializeMany(dimensionsParameter.AsString());
                    }
                    var gauge = string.Empty;
                    var gaugeParameter = missingItem.LookupParameter("Gauge Specification");
                    if (gaugeParameter != null)
                    {
                        gauge = gaugeParameter.AsString();
                    }
                    var isStraight = false;
                    var isStraightParameter = missingItem.LookupParameter("Is A Straight");
                    if (isStraightParameter != null)
                    {
                        // Convert.ToBoolean treats any nonzero integer as true.
                        isStraight = Convert.ToBoolean(isStraightParameter.AsInteger());
                    }
                    var material = string.Empty;
                    var materialParameter = missingItem.LookupParameter("CAD Material Name");
                    if (materialParameter != null)
                    {
                        material = materialParameter.AsString();
                    }
                    var name = string.Empty;
                    var nameParameter = missingItem.LookupParameter("Name");
                    if (nameParameter != null)
                    {
                        name = nameParameter.AsString();
                    }
                    var source = string.Empty;
                    var sourceParameter = missingItem.LookupParameter("Source Name");
                    if (sourceParameter != null)
                    {
                        source = sourceParameter.AsString();
                    }

                    string drawingNumber = string.Empty;
                    string partGuid = string.Empty;
                    // Only elements inside an assembly get a drawing name, taken from the assembly
                    // type name; all others keep an empty string.
                    if (missingItem.AssemblyInstanceId != ElementId.InvalidElementId)
                    {
                        var assemblyInstance = missingItem.Document.GetElement(missingItem.AssemblyInstanceId) as AssemblyInstance;
                        if (assemblyInstance != null)
                        {
                            drawingNumber = assemblyInstance.AssemblyTypeName;
                        }
                    }
                    partGuid = string.Empty;
                    var materialGuidParameter = missingItem.LookupParameter("Unique ID");
                    if (materialGuidParameter != null)
                    {
                        partGuid = materialGuidParameter.AsString();
                    }

                    var weight = 0.0;
                    Parameter weightParameter = missingItem.LookupParameter("CAD Weight");
                    if (weightParameter != null)
                    {
                        weight = weightParameter.AsDouble();
                    }

                    bool isHanger = false;
                    switch (CID)
                    {
                        case (int)CommonCid.Hanger:
                        case (int)CommonCid.HangerAssembly:
                        case (int)CommonCid.HangerAttachment:
                            isHanger = true;
                            break;
                    }

                    // Name and source joined by one space; with both empty this is a single space.
                    // Builders store it as both Description and SourceName.
                    string revitSource = name + " " + source;

                    // The form type picks the builder below and is also stored on the result; it
                    // is looked up from the connector count, element id, CID and the combined
                    // source text.
                    FormType formType = Elements.FormTypes.GetFormType(
                        string.Empty,
                        connectors.Count,
                        missingItem.Id.GetValue_Integer(),
                        CID,
                        revitSource,
                        RevitElementType.FabricationPart.ToString(),
                        ((Autodesk.Revit.DB.PartType)(-1)).ToString(),
                        "Default"
                    );

                    // Names are matched after lower-casing, and only the first match of each name
                    // counts. Each value is divided by 12, so a length of 30 becomes 2.5.
                    var lengthDimension = dimensions.FirstOrDefault(p => p.Name.ToLower() == "length");
                    var length = 0.0;
                    if (lengthDimension != null)
                    {
                        length = Convert.ToDouble(lengthDimension.Value) / 12.0;
                    }

                    var diameterDimension = dimensions.FirstOrDefault(p => p.Name.ToLower() == "diameter");
                    var diameter = 0.0;
                    if (diameterDimension != null)
                    {
                        diameter = Convert.ToDouble(diameterDimension.Value) / 12.0;
                    }

                    // A positive diameter alone describes the section; width, height and depth are
                    // read only when there is no positive diameter, and each is kept only if
                    // positive.
                    var allDimensions = new List<double>();
                    if (diameter > 0)
                    {
                        allDimensions.Add(diameter);
                    }
                    else
                    {
                        var widthDimension = dimensions.FirstOrDefault(p => p.Name.ToLower() == "width");
                        double width = 0.0;
                        if (widthDimension != null)
                        {
                            width = Convert.ToDouble(widthDimension.Value) / 12.0;
                        }
                        if (width > 0)
                        {
                            allDimensions.Add(width);
                        }

                        var heightDimension = dimensions.FirstOrDefault(p => p.Name.ToLower() == "height");
                        double height = 0.0;
                        if (heightDimension != null)
                        {
                            height = Convert.ToDouble(heightDimension.Value) / 12.0;
                        }
                        if (height > 0)
                        {
                            allDimensions.Add(height);
                        }

                        var depthDimension = dimensions.FirstOrDefault(p => p.Name.ToLower() == "depth");
                        double depth = 0.0;
                        if (depthDimension != null)
                        {
                            depth = Convert.ToDouble(depthDimension.Value) / 12.0;
                        }
                        if (depth > 0)
                        {
                            allDimensions.Add(depth);
                        }
                    }

                    // A single 0.0 keeps the size list non-empty, so builders always receive at
                    // least one size and Size is never an empty string.
                    if (allDimensions.Count == 0)
                    {
                        allDimensions.Add(0.0);
                    }

                    // Largest first: width 1.0, height 2.0 and depth 0.5 become 2.0, 1.0, 0.5,
                    // which the Size join below turns into "2 x 1 x 0.5" under a culture that uses
                    // a dot as decimal separator.
                    allDimensions = allDimensions.OrderByDescending(p => p).ToList();

                    // The global id keeps the first 28 characters of the UniqueId and replaces the
                    // rest with the 8 hex digits at indexes 28 to 35 XORed with the hex text from
                    // index 37 on. If those spans read 0000000a and 00000003, number2 is 0xa ^ 0x3
                    // = 9 and the id ends in 00000009. A UniqueId too short, or with non-hex text
                    // in these spans, makes Substring or int.Parse throw.
                    var uid = missingItem.UniqueId;
                    var number = int.Parse(uid.Substring(37), System.Globalization.NumberStyles.AllowHexSpecifier);
                    var number2 = int.Parse(uid.Substring(28, 8), System.Globalization.NumberStyles.AllowHexSpecifier) ^ number;
                    var globalId = uid.Substring(0, 28) + number2.ToString("x8");

                    // Straight form types get the Cut builder, which also records end preps;
                    // joints and every other form type go through builders with identical fill
                    // steps.
                    FabProObject fabElement = null;
                    if (Elements.FormTypes.IsStraight(formType))
                    {
                        fabElement = CreateMissingItemCut(missingItem, connectors, length, allDimensions, revitSource, material, weight);
                    }
                    else if (Elements.FormTypes.IsJoint(formType))
                    {
                        fabElement = CreateMissingItemJoint(missingItem, connectors, length, allDimensions, revitSource, material, weight);
                    }
                    else
                    {
                        fabElement = CreateMissingItemMaterial(missingItem, connectors, length, allDimensions, revitSource, material, weight);
                    }

                    // Builders return null for a null instance or when creating the object itself
                    // fails; such items are dropped here.
                    if (fabElement != null)
                    {
                        // UniqueId keeps the raw Revit value while GloballyUniqueId gets the
                        // derived one.
                        fabElement.UniqueId = uid;
                        fabElement.GloballyUniqueId = globalId;
                        fabElement.PartGuid = partGuid;
                        fabElement.DrawingName = drawingNumber;
                        fabElement.FormType = formType;
                        fabElement.VersionNumber = LoginData.Instance(LoginApplication.Revit)?.VersionNumber;
                        // CID is read again instead of reusing the local, so it is null rather
                        // than -1 when the parameter is missing.
                        fabElement.CID = missingItem.LookupParameter("CID")?.AsInteger();
                        fabElement.MaterialAbbrv = material.GetAbbreviationFromMaterial();
                        // The remaining assignments are fixed values that mark every result as a
                        // spooled missing item with no product code, service type or
                        // specification.
                        fabElement.MepType = BradeLia.Common.Enumerations.MepType.MissingItem;
                        fabElement.ProductCode = "None";
                        fabElement.RevitElementType = RevitElementType.FabricationPart;
                        fabElement.ServiceName = missingItem.LookupParameter("Service Name")?.AsString();
                        fabElement.ServiceType = "None";
                        fabElement.Size = string.Join(" x ", allDimensions);
                        fabElement.Specification = "None";
                        fabElement.SpecificationAbbreviation = "N";
                        fabElement.Status = "Spooled";

                        if (fabElement != null)
                        {
                            fabElements.Add(fabElement);
                        }
                    }
                }
            }
            return fabElements;
        }

        /// <summary>
        /// Builds a record for a joint form type: one ConnectorData per deserialized connector that
        /// CreateForMissingElement accepts, each given the whole sorted size list. If a step
        /// throws, the error is logged and the partly filled object is returned, not null.
        /// </summary>
        internal static FabProObject_Revit CreateMissingItemJoint(
            FamilyInstance missingItem,
            List<CadConnectorModel> connectors,
            double length,
            List<double> sizes,
            string description,
            string material,
            double weight)
        {
            if (missingItem == null)
            {
                return null;
            }

            FabProObject_Revit modeledPart = null;
            
            try
            {
                modeledPart = new FabProObject_Revit();
                modeledPart.ConnectorDatas = new List<ConnectorData>();

                foreach (var connector in connectors)
                {
                    var connectorModeled = ConnectorData_Revit.CreateForMissingElement(
                        missingItem,
                        connector.Index,
                        sizes,
                        connector.CoordinateXYZ,
                        connector.InfoName,
                        connector.InfoLibraryType,
                        connector.InfoDomainType,
                        false,
                        RevitConnectorType.Invalid);
                    
                    if (connectorModeled != null)
                    {
                        modeledPart.ConnectorDatas.Add(connectorModeled);
                    }
                }
                modeledPart.Length = length;
                
                modeledPart.Description = description;
                modeledPart.SourceName = modeledPart.Description;
                modeledPart.MaterialName = material;
                modeledPart.Weight = weight;

                // Only the file name of the document path is kept; an unsaved document with an
                // empty path gives an empty name.
                modeledPart.RevitFileName = System.IO.Path.GetFileName(missingItem.Document.PathName);
                modeledPart.ElementId = missingItem.Id.ToString();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Failed to Create Joint. ");
            }

            return modeledPart;
        }

        /// <summary>
        /// Same steps and failure handling as CreateMissingItemJoint, used for items whose form
        /// type is neither straight nor joint; only the logged message differs.
        /// </summary>
        internal static FabProObject_Revit CreateMissingItemMaterial(
            FamilyInstance missingItem,
            List<CadConnectorModel> connectors,
            double length,
            List<double> sizes,
            string description,
            string material,
            double weight)
        {
            if (missingItem == null)
            {
                return null;
            }

            FabProObject_Revit modeledPart = null;

            try
            {
                modeledPart = new FabProObject_Revit();
                modeledPart.ConnectorDatas = new List<ConnectorData>();

                foreach (var connector in connectors)
                {
                    var connectorModeled = ConnectorData_Revit.CreateForMissingElement(
                        missingItem,
                        connector.Index,
                        sizes,
                        connector.CoordinateXYZ,
                        connector.InfoName,
                        connector.InfoLibraryType,
                        connector.InfoDomainType,
                        false,
                        RevitConnectorType.Invalid);

                    if (connectorModeled != null)
                    {
                        modeledPart.ConnectorDatas.Add(connectorModeled);
                    }
                }
                modeledPart.Length = length;

                modeledPart.Description = description;
                modeledPart.SourceName = modeledPart.Description;
                modeledPart.MaterialName = material;
                modeledPart.Weight = weight;

                modeledPart.RevitFileName = System.IO.Path.GetFileName(missingItem.Document.PathName);
                modeledPart.ElementId = missingItem.Id.ToString();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Failed to Create Material. ");
            }

            return modeledPart;
        }

        /// <summary>
        /// Builder for straight form types. Besides the shared fill steps it records end
        /// preparations from connector names, and like the other builders it logs and returns the
        /// partly filled object on failure.
        /// </summary>
        internal static FabProObject_Revit CreateMissingItemCut(
            FamilyInstance missingItem,
            List<CadConnectorModel> connectors,
            double length,
            List<double> sizes,
            string description,
            string material,
            double weight)
        {
            if (missingItem == null)
            {
                return null;
            }

            FabProObject_Revit modeledPart = null;

            try
            {
                modeledPart = new FabProObject_Revit();
                modeledPart.ConnectorDatas = new List<ConnectorData>();

                foreach (var connector in connectors)
                {
                    var connectorModeled = ConnectorData_Revit.CreateForMissingElement(
                        missingItem,
                        connector.Index,
                        sizes,
                        connector.CoordinateXYZ,
                        connector.InfoName,
                        connector.InfoLibraryType,
                        connector.InfoDomainType,
                        false,
                        RevitConnectorType.Invalid);

                    // A rejected connector is skipped before the end-prep logic, so it takes up
                    // neither end slot and is not added.
                    if (connectorModeled == null)
                    {
                        continue;
                    }

                    // The first accepted connector fills EndPrep1 and the second EndPrep2, each
                    // falling back to "Plain End" when the name is blank. Later connectors are
                    // still added but change neither end prep, and with a single connector
                    // EndPrep2 is not set here.
                    if (string.IsNullOrWhiteSpace(modeledPart.EndPrep1))
                    {
                        modeledPart.EndPrep1 = connectorModeled.Name;
                        if (string.IsNullOrWhiteSpace(modeledPart.EndPrep1))
                        {
                            modeledPart.EndPrep1 = "Plain End";
                        }
                    }
                    else if (string.IsNullOrWhiteSpace(modeledPart.EndPrep2))
                    {
                        modeledPart.EndPrep2 = connectorModeled.Name;
                        if (string.IsNullOrWhiteSpace(modeledPart.EndPrep2))
                        {
                            modeledPart.EndPrep2 = "Plain End";
                        }
                    }

                    modeledPart.ConnectorDatas.Add(connectorModeled);
                }
                modeledPart.Length = length;

                modeledPart.Description = description;
                modeledPart.SourceName = modeledPart.Description;
                modeledPart.MaterialName = material;
                modeledPart.Weight = weight;

                modeledPart.RevitFileName = System.IO.Path.GetFileName(missingItem.Document.PathName);
                modeledPart.ElementId = missingItem.Id.ToString();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Failed to Create Cut. ");
            }

            return modeledPart;
        }
    }
}

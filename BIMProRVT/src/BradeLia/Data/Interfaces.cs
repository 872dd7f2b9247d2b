/*
 * Declares three data contracts. An uploadable item has read-only type classifications, settable
 * descriptive and measured fields, and Set methods beside them. A shared parameter is identified
 * by GUID and name. A traversable element carries string ids, a form type and a list of connector
 * data.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Geometry;
using System;
using System.Collections.Generic;

namespace BradeLia.Data
{
    internal interface IFabProUploadable
    {
        ObjectType ObjectType { get;}
        FormType FormType { get; }
        MepType MepType { get;}

        string Description { get; set; }
        string DrawingName { get; set; }
        string EndPrep1 { get; set; }
        string EndPrep2 { get; set; }
        string EndPrep3 { get; set; }
        string EndPrep4 { get; set; }
        /// <summary>
        /// Measured values are nullable doubles, so an item can leave a rod size, length or weight
        /// unset rather than reporting zero.
        /// </summary>
        double? HangerRodSize { get; set; }
        double? HangerRodLength1 { get; set; }
        double? HangerRodLength2 { get; set; }
        string Insulation { get; set; }
        double? Length { get; set; }
        string MaterialName { get; set; }
        string ServiceName { get; set; }
        string Size { get; set; }
        string TagNumber { get; set; }
        double? Weight { get; set; }

        void SetDescription();
        void SetDuctEndPreps();
        void SetInsulation();
        void SetLength();
        void SetMaterial();
        /// <summary>
        /// This is the only Set method that takes arguments: a pool of ITraversable objects and a
        /// flag for interpreted end preps.
        /// </summary>
        void SetPipeEndPreps(Creation.ObjectPool<ITraversable> elementPool, bool useInterpretedEndPreps);
        void SetServiceName();
        void SetSize();
        void SetSpoolName();
        void SetWeight();
    }

    internal interface ISharedParameter
    {
        Guid GUID { get; }
        string Name { get; }
    }

    /// <summary>
    /// This is public, unlike the other two interfaces here; FormType is read-only while the ids
    /// and connector data are settable.
    /// </summary>
    public interface ITraversable
    {
        /// <summary> 
        /// Full id of element.
        /// </summary>
        string Id { get; set; }
        string UniqueId { get; set; }
        string AssemblyInstanceId { get; set; }
        string CategoryName { get; set; }
        FormType FormType { get; }
        List<ConnectorData> ConnectorDatas { get; set; }
    }
}

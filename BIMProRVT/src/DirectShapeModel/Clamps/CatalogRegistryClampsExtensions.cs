/*
 * Maps clamp type enum values to their dimension classes and wraps the register's raw catalogs as
 * clamp catalogs. Typed lookups pass the generic argument straight to the register. Enum lookups
 * first go through typesMap and then ask the register by Type, so an enum value missing from the
 * map fails even when a matching catalog exists. GetByName uses neither path: it scans every
 * catalog whose key type is a clamp-dimension type for a size with the given name, which is how a
 * stored size name is turned back into its dimensions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DirectShapeControl.Model.Enums;
using DirectShapeModel.Catalogs;
using BradeLia.Net.Extensions.System_Classes;

namespace DirectShapeModel.Clamps {
    public static class CatalogRegistryClampsExtensions {
        /// <summary>
        /// Both light-duty strap values map to LightDutyStrapDimensions, so either one yields the
        /// same catalog, and its sizes can't tell the two strap types apart.
        /// </summary>
        static readonly ReadOnlyDictionary<PipeClampTypes,Type> typesMap = new ReadOnlyDictionary<PipeClampTypes, Type>(new Dictionary<PipeClampTypes, Type> {
            [PipeClampTypes.IPPipeClamp] = typeof(IPClampDimensions),
            [PipeClampTypes.UniversalClamp] = typeof(UniversalClampDimensions),
            [PipeClampTypes.EMTConduitClamp] = typeof(EMTClampDimensions),
            [PipeClampTypes.CopperTubingClamp] = typeof(CopperTubingClampDimensions),
            [PipeClampTypes.ODTubingClamp] = typeof(ODTubingClampDimensions),
            [PipeClampTypes.ClampWithCushion] = typeof(CushionedClampDimensions),
            [PipeClampTypes.OnePieceStrap] = typeof(OnePieceStrapClampDimensions),
            [PipeClampTypes.UBolt] = typeof(UBoltDimensions),
            [PipeClampTypes.LightDutyStrapWithNut] = typeof(LightDutyStrapDimensions),
            [PipeClampTypes.LightDutyStrapWithoutNut] = typeof(LightDutyStrapDimensions),
        });
        internal static IPipeClampCatalog<T> GetClampCatalog<T>(this CatalogRegister register)
            where T : class, IPipeClampDimensions
        {
            register.ThrowIfNull(nameof(register));

            return new PipeClampCatalog<T>(register.GetCatalog<T>());
        }

        internal static IPipeClampCatalog GetClampCatalog(this CatalogRegister register, PipeClampTypes clampType)
        {
            register.ThrowIfNull(nameof(register));

            // An enum value with no entry here throws instead of returning an empty catalog;
            // TryGetClampCatalog returns false in that case.
            if (!typesMap.TryGetValue(clampType, out var catalogType))
                throw new KeyNotFoundException($"Catalog for {clampType} not found.");

            return new PipeClampCatalog(register.GetCatalog(catalogType));
        }

        internal static bool TryGetClampCatalog<T>(this CatalogRegister register, out IPipeClampCatalog<T> clampCatalog)
            where T : class, IPipeClampDimensions
        {
            register.ThrowIfNull(nameof(register));

            if (register.TryGetCatalog<T>(out var rawCatalog)) {
                clampCatalog = new PipeClampCatalog<T>(rawCatalog);
                return true;
            }

            clampCatalog = null;
            return false;
        }

        internal static bool TryGetClampCatalog(this CatalogRegister register, PipeClampTypes clampType, out IPipeClampCatalog clampCatalog)
        {
            register.ThrowIfNull(nameof(register));

            var hasTypeMapping = typesMap.TryGetValue(clampType, out var catalogType);
            // The short-circuit keeps catalogType from being used when no mapping exists. A
            // missing mapping and a missing catalog both end as false with a null out value.
            if (!hasTypeMapping || !register.TryGetCatalog(catalogType, out var rawCatalog)) {
                clampCatalog = null;
                return false;
            }

            clampCatalog = new PipeClampCatalog(rawCatalog);
            return true;
        }

        internal static IPipeClampDimensions GetByName(this CatalogRegister register, string typeSizeName)
        {
            register.ThrowIfNull(nameof(register));

            // Matching is ordinal and case-sensitive and takes the first hit in register order, so
            // a name repeated across catalogs resolves to the first catalog that has it. No match
            // gives null.
            return register.CatalogsMap
                .Where(x => typeof(IPipeClampDimensions).IsAssignableFrom(x.Key))
                .Select(x => x.Value)
                .SelectMany(x => x.TypeSizes)
                .OfType<IPipeClampDimensions>()
                .FirstOrDefault(x => string.Equals(x.Name, typeSizeName));
        }
    }
}

/*
 * Extension methods on CatalogRegister that look up cable hanger part dimensions by name, SKU,
 * device type or wire diameter: clips, studs, wires, wire attachments and wire locking devices.
 * Diameter-based queries first turn the diameter into a catalog wire size name through
 * TryGetWireSizeNameForDiameter. They then keep the parts whose SizeRange lists that name. Name
 * searches scan every registered catalog whose key type derives from the requested base type, so
 * parts spread over several catalogs are found in one pass. The throwing methods report a missing
 * catalog with KeyNotFoundException. The Try and search methods return false, null or an empty
 * sequence instead.
 */
#nullable enable
using DirectShapeControl.Static;
using DirectShapeModel.Catalogs;
using DirectShapeModel.CableHangerSystems.Dimensions;
using DirectShapeModel.CableHangerSystems.WireAttachments.Dimensions.WireAttachment;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DirectShapeControl.Model.CableHangerSystems
{
    public static class CatalogCableHangerSystemExtensions
    {
        /// <summary>
        /// Maps each locking device type to the dimensions type its catalog is registered under.
        /// Only TOUGHLOCK has an entry, so any other type makes the lookup fail.
        /// </summary>
        private static readonly ReadOnlyDictionary<WireLockingDeviceTypes, Type> wireLockingDevicesMap = new ReadOnlyDictionary<WireLockingDeviceTypes, Type>(
            new Dictionary<WireLockingDeviceTypes, Type>
            {
                { WireLockingDeviceTypes.TOUGHLOCK, typeof(ToughLockDimensions) }
            });

        /// <summary>
        /// Two-step lookup: the enum is mapped to a dimensions type through the map, then the
        /// register is asked for the catalog under that type. Failure at either step sets the out
        /// value to null and returns false.
        /// </summary>
        internal static bool TryGetLockingDevicesCatalog(this CatalogRegister register, WireLockingDeviceTypes wireLockingDevices, out IPartCatalog? wireLockingDeviceCatalog)
        {
            register.ThrowIfNull(nameof(register));
            if (!wireLockingDevicesMap.TryGetValue(wireLockingDevices, out Type? type) || !register.TryGetCatalog(type, out IPartCatalog? catalog))
            {
                wireLockingDeviceCatalog = null;
                return false;
            }
            wireLockingDeviceCatalog = catalog;
            return true;
        }

        /// <summary>
        /// Returns the first entry of the L-clip catalog, so only one L-clip size is ever used. A
        /// missing catalog throws KeyNotFoundException and an empty one throws
        /// InvalidOperationException.
        /// </summary>
        internal static LClipDimensions GetLClipDimensions(this CatalogRegister register)
        {
            if (!register.TryGetCatalog<LClipDimensions>(out IPartCatalog<LClipDimensions>? catalog))
            {
                throw new KeyNotFoundException($"Catalog for {typeof(LClipDimensions)} not found.");
            }
            return catalog.TypeSizes.FirstOrDefault()
                ?? throw new InvalidOperationException($"Catalog for {typeof(LClipDimensions)} is empty.");
        }

        /// <summary>
        /// Same rule as the L-clip lookup, applied to the D-clip catalog.
        /// </summary>
        internal static DClipDimensions GetDClipDimensions(this CatalogRegister register)
        {
            if (!register.TryGetCatalog<DClipDimensions>(out IPartCatalog<DClipDimensions>? catalog))
            {
                throw new KeyNotFoundException($"Catalog for {typeof(DClipDimensions)} not found.");
            }
            return catalog.TypeSizes.FirstOrDefault()
                ?? throw new InvalidOperationException($"Catalog for {typeof(DClipDimensions)} is empty.");
        }

        /// <summary>
        /// Matches the stud name with string.Equals, which is ordinal and case-sensitive. A catalog
        /// that lacks the name throws InvalidOperationException.
        /// </summary>
        internal static ThreadedStudDimensions GetThreadedStudDimensionsByName(this CatalogRegister register, string threadedStudName)
        {
            register.ThrowIfNull(threadedStudName);
            if (!register.TryGetCatalog<ThreadedStudDimensions>(out IPartCatalog<ThreadedStudDimensions>? catalog))
            {
                throw new KeyNotFoundException($"Catalog for {typeof(ThreadedStudDimensions)} not found.");
            }
            return catalog.TypeSizes.FirstOrDefault(stud => string.Equals(stud.Name, threadedStudName))
                ?? throw new InvalidOperationException($"Catalog for {typeof(ThreadedStudDimensions)} is empty.");
        }

        /// <summary>
        /// Flattens the type sizes of every catalog keyed by WireAttachmentDimensions or a subtype.
        /// It returns the first entry whose Name equals the SKU, or null when none does. When names
        /// repeat, the result depends on the order in which CatalogsMap is enumerated.
        /// </summary>
        internal static WireAttachmentDimensions? GetWireAttachmentDimensionsByName(this CatalogRegister register, string wireAttachmentSku)
        {
            register.ThrowIfNull(nameof(register));
            return register.CatalogsMap
                .Where(x => typeof(WireAttachmentDimensions).IsAssignableFrom(x.Key))
                .Select(x => x.Value)
                .SelectMany(x => x.TypeSizes)
                .OfType<WireAttachmentDimensions>()
                .FirstOrDefault(x => string.Equals(x.Name, wireAttachmentSku));
        }

        /// <summary>
        /// Same scan as the attachment search, over catalogs keyed by WireLockingDeviceDimensions
        /// or a subtype.
        /// </summary>
        internal static WireLockingDeviceDimensions? GetWireLockingDeviceDimensionsByName(this CatalogRegister register, string wireLockingDeviceSku)
        {
            register.ThrowIfNull(nameof(register));
            return register.CatalogsMap
                .Where(x => typeof(WireLockingDeviceDimensions).IsAssignableFrom(x.Key))
                .Select(x => x.Value)
                .SelectMany(x => x.TypeSizes)
                .OfType<WireLockingDeviceDimensions>()
                .FirstOrDefault(x => string.Equals(x.Name, wireLockingDeviceSku));
        }

        /// <summary>
        /// Looks only in the ToughLock catalog and returns the Value of the matched device's
        /// Height, which Initialize builds in fractional foot-inches. An unknown SKU throws
        /// InvalidOperationException.
        /// </summary>
        internal static double GetToughLockHeightBySku(this CatalogRegister register, string sku)
        {
            register.ThrowIfNull(nameof(register));
            if (!register.TryGetCatalog<ToughLockDimensions>(out IPartCatalog<ToughLockDimensions>? catalog))
            {
                throw new KeyNotFoundException("No catalog found for ToughLock.");
            }
            ToughLockDimensions? device = catalog.TypeSizes.FirstOrDefault(d => string.Equals(sku, d.Name));
            if (device != null)
            {
                return device.Height.Value;
            }
            throw new InvalidOperationException($"No dimensions found for wire locking device {sku}.");
        }

        /// <summary>
        /// A size name equal to Constants.DIFFERENT_VALUES returns null before any catalog lookup.
        /// Otherwise the named wire's Diameter is returned, and an unknown name throws
        /// InvalidOperationException.
        /// </summary>
        internal static Length? GetWireDiameterBySizeName(this CatalogRegister register, string wireSizeName)
        {
            register.ThrowIfNull(wireSizeName);
            if (wireSizeName == Constants.DIFFERENT_VALUES)
            {
                return null;
            }
            if (!register.TryGetCatalog<WireDimensions>(out IPartCatalog<WireDimensions>? catalog))
            {
                throw new KeyNotFoundException($"Catalog for {typeof(WireDimensions)} not found.");
            }
            WireDimensions wire = catalog.TypeSizes.FirstOrDefault(w => string.Equals(w.Name, wireSizeName))
                ?? throw new InvalidOperationException($"Catalog for {typeof(WireDimensions)} is empty.");
            return wire.Diameter;
        }

        /// <summary>
        /// Throwing form of TryGetWireSizeNameForDiameter. The error message shows the diameter as
        /// a fractional foot-inch Length with a denominator of 64.
        /// </summary>
        internal static string GetWireSizeNameForDiameter(this CatalogRegister register, double diameter)
        {
            if (!register.TryGetWireSizeNameForDiameter(diameter, out string wireSizeName))
            {
                Length length = new Length(diameter, LengthUnits.FractionalFootInches) { FractionalInchDenominator = 64 };
                throw new KeyNotFoundException($"No wire found with diameter {length.DisplayValue}.");
            }
            return wireSizeName;
        }

        /// <summary>
        /// Picks the catalog wire with the smallest diameter that is not below the requested one,
        /// comparing in decimal feet. For wires of 0.01 and 0.02 ft and a request of 0.015, the
        /// differences are -0.005 (skipped) and 0.005, so the 0.02 wire is chosen. An exact match
        /// has a difference of 0 and is chosen. A negative diameter, a missing catalog or a request
        /// larger than every wire returns false.
        /// </summary>
        internal static bool TryGetWireSizeNameForDiameter(this CatalogRegister register, double diameter, out string wireSizeName)
        {
            wireSizeName = string.Empty;
            if (diameter < 0d || !register.TryGetCatalog<WireDimensions>(out IPartCatalog<WireDimensions>? catalog))
            {
                return false;
            }
            double smallestDifference = double.MaxValue;
            foreach (WireDimensions wire in catalog.TypeSizes)
            {
                double difference = wire.Diameter[LengthUnits.DecimalFeet] - diameter;
                // The strict less-than keeps the earlier wire when two wires have the same
                // difference.
                if (difference >= 0d && difference < smallestDifference)
                {
                    smallestDifference = difference;
                    wireSizeName = wire.Name;
                }
            }
            return !string.IsNullOrEmpty(wireSizeName);
        }

        /// <summary>
        /// Returns an empty sequence when no wire size fits. Otherwise it keeps the attachments
        /// whose SizeRange lists the resolved size name and drops those with a null SizeRange. The
        /// query is lazy and runs only when enumerated.
        /// </summary>
        internal static IEnumerable<WireAttachmentDimensions> GetWireAttachmentsByWireDiameter(this CatalogRegister register, double diameter)
        {
            if (!register.TryGetWireSizeNameForDiameter(diameter, out string wireDiameterName))
            {
                return Enumerable.Empty<WireAttachmentDimensions>();
            }
            return register.CatalogsMap
                .Where(x => typeof(WireAttachmentDimensions).IsAssignableFrom(x.Key))
                .Select(x => x.Value)
                .SelectMany(x => x.TypeSizes)
                .OfType<WireAttachmentDimensions>()
                .Where(x => x.SizeRange?.Contains(wireDiameterName) ?? false);
        }

        /// <summary>
        /// Returns the name of the first matching device, or an empty string when none matches.
        /// </summary>
        internal static string GetWireLockingDevice(this CatalogRegister register, WireLockingDeviceTypes deviceType, double diameter)
        {
            return register.GetWireLockingDevicesByTypeAndWireDiameter(deviceType, diameter).FirstOrDefault()?.Name ?? string.Empty;
        }

        /// <summary>
        /// Unlike the attachment filter, FilterSizeRange lets devices without a size range match
        /// every wire size. The device type must also match.
        /// </summary>
        internal static IEnumerable<WireLockingDeviceDimensions> GetWireLockingDevicesByTypeAndWireDiameter(this CatalogRegister register, WireLockingDeviceTypes deviceType, double diameter)
        {
            if (!register.TryGetWireSizeNameForDiameter(diameter, out string wireDiameterName))
            {
                return Enumerable.Empty<WireLockingDeviceDimensions>();
            }
            return register.CatalogsMap
                .Where(x => typeof(WireLockingDeviceDimensions).IsAssignableFrom(x.Key))
                .Select(x => x.Value)
                .SelectMany(x => x.TypeSizes)
                .OfType<WireLockingDeviceDimensions>()
                .Where(x => FilterSizeRange(x.SizeRange, wireDiameterName) && x.WireLockingDeviceType == deviceType);
        }

        /// <summary>
        /// An absent or empty range counts as fitting every size. Otherwise the exact size name
        /// must be listed.
        /// </summary>
        internal static bool FilterSizeRange(string[] sizeRange, string wireDiameterName)
        {
            return sizeRange.IsNullOrEmpty() || sizeRange.Contains(wireDiameterName);
        }

        /// <summary>
        /// Throws KeyNotFoundException when no catalog is registered for T. Otherwise it returns
        /// that catalog's TypeSizes as they are.
        /// </summary>
        internal static IEnumerable<T> GetDimensions<T>(this CatalogRegister register) where T : ICatalogDimension
        {
            if (!register.TryGetCatalog<T>(out IPartCatalog<T>? catalog))
            {
                throw new KeyNotFoundException($"Catalog for {typeof(T)} not found.");
            }
            return catalog.TypeSizes;
        }

        internal static IEnumerable<WireDimensions> GetWireDimensions(this CatalogRegister register)
        {
            return register.GetDimensions<WireDimensions>();
        }

        /// <summary>
        /// Returns the first T whose SizeRange lists the wire size name, skipping entries with a
        /// null range. No match throws InvalidOperationException.
        /// </summary>
        internal static T GetDimensionByWireName<T>(this CatalogRegister register, string name) where T : CableHangerSystemElementDimensions
        {
            T? dimension = register.GetDimensions<T>().FirstOrDefault(d => d.SizeRange?.Contains(name) ?? false);
            if (dimension == null)
            {
                throw new InvalidOperationException($"Dimension with name {name} was not found in catalog.");
            }
            return dimension;
        }
    }
}

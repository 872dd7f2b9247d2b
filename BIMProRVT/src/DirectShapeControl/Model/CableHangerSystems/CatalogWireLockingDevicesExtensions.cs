/*
 * Resolves the part catalog for a wire locking device type in two steps. The enum is mapped to a
 * dimensions type, then the register is asked for the catalog under that type.
 */
#nullable enable
using DirectShapeModel.Catalogs;
using DirectShapeModel.CableHangerSystems.Dimensions;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DirectShapeControl.Model.CableHangerSystems
{
    public static class CatalogWireLockingDevicesExtensions
    {
        /// <summary>
        /// Only TOUGHLOCK is mapped, so every other device type yields false.
        /// </summary>
        private static readonly ReadOnlyDictionary<WireLockingDeviceTypes, Type> typesMap = new ReadOnlyDictionary<WireLockingDeviceTypes, Type>(
            new Dictionary<WireLockingDeviceTypes, Type>
            {
                { WireLockingDeviceTypes.TOUGHLOCK, typeof(ToughLockDimensions) }
            });

        /// <summary>
        /// Failure at either step sets the out catalog to null and returns false.
        /// </summary>
        internal static bool TryGetWireLockingDevicesCatalog(this CatalogRegister register, WireLockingDeviceTypes WireLockingDeviceType, out IPartCatalog? WireLockingDeviceCatalog)
        {
            register.ThrowIfNull(nameof(register));
            if (!typesMap.TryGetValue(WireLockingDeviceType, out Type? type) || !register.TryGetCatalog(type, out IPartCatalog? catalog))
            {
                WireLockingDeviceCatalog = null;
                return false;
            }
            WireLockingDeviceCatalog = catalog;
            return true;
        }
    }
}

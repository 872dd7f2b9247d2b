/*
 * Builds a FabProDataMessage from a FabProObject in two passes. First, reflection copies each
 * public instance property whose name matches one on the message, skipping collection-like types.
 * Then explicit assignments overwrite the weight, the file path and every list. This second pass
 * converts nested coordinate, custom-data and dimension models and recurses into hanger cuts and
 * subcomponents. The small As... helpers are plain field copies used by that second pass.
 */
using System.Collections.Generic;
using System.Linq;
using Elements;
using System.Reflection;
using BradeLia.Controllers;
using BradeLia.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using PriraFen.Data;
using IxviDex.Entities;

namespace Revit_Core.Extensions;

internal static class FabProExtensions
{
	internal static FabProDataMessage AsFabProInfo(this FabProObject fabProObject)
	{
		FabProDataMessage fabProDataMessage = new FabProDataMessage();
		PropertyInfo[] properties = fabProObject.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
		PropertyInfo[] messageProperties = fabProDataMessage.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
		PropertyInfo[] array = properties;
		for (int i = 0; i < array.Length; i++)
		{
			PropertyInfo _originalObjProp = array[i];
			// Covariance makes lists of reference types, such as List<string>, assignable to
			// IEnumerable<object>, so they are skipped. Strings and lists of value types, such as
			// List<double>, are not assignable and are copied when a same-named property exists.
			if (!typeof(IEnumerable<object>).IsAssignableFrom(_originalObjProp.PropertyType))
			{
				// Names must match exactly, including case. A source property with no counterpart
				// on the message is ignored.
				PropertyInfo propertyInfo = messageProperties.FirstOrDefault((PropertyInfo p) => p.Name.Equals(_originalObjProp.Name));
				if (propertyInfo != null)
				{
					object value = _originalObjProp.GetValue(fabProObject);
					// SetValue throws if the matched properties have incompatible types.
					propertyInfo.SetValue(fabProDataMessage, value);
				}
			}
		}
		// This runs after the loop, so the converted pounds value replaces any weight the
		// reflection pass copied.
		fabProDataMessage.Weight = GetWeightInPounds(fabProObject.Weight);
		fabProDataMessage.RevitFilePath = fabProObject.RevitFilePath;
		fabProDataMessage.Ancillaries = fabProObject.Ancillaries ?? new List<object>();
		fabProDataMessage.Coordinates = fabProObject.Coordinates?.Select((CoordinateModel c) => c.AsCoordinateInfo())?.ToList() ?? new List<CoordinateInfo>();
		fabProDataMessage.CustomData = fabProObject.CustomDataModels?.Select((CustomDataModel m) => m.AsCustomDataInfo())?.ToList() ?? new List<CustomDataInfo>();
		fabProDataMessage.Dimensions = fabProObject.DimensionModels?.Select((DimensionModel d) => d.AsDimensionInfo())?.ToList() ?? new List<DimensionInfo>();
		// Recursion depth follows how deeply hanger cuts and subcomponents nest. A null list at
		// any level becomes an empty one.
		fabProDataMessage.HangerCuts = fabProObject.HangerCuts?.Select((FabProObject h) => h.AsFabProInfo())?.ToList() ?? new List<FabProDataMessage>();
		fabProDataMessage.Subcomponents = fabProObject.Subcomponents?.Select((FabProObject h) => h.AsFabProInfo())?.ToList() ?? new List<FabProDataMessage>();
		return fabProDataMessage;
	}

	internal static CoordinateInfo AsCoordinateInfo(this CoordinateModel coordinateModel)
	{
		CoordinateInfo coordinateInfo = new CoordinateInfo
		{
			Diameter = coordinateModel.Diameter,
			EndTypeId = coordinateModel.EndTypeId,
			GeometryModel = coordinateModel.GeometryModel.AsGeometryInfo(),
			Id = coordinateModel.Id,
			IsConnector_Int = coordinateModel.IsConnector_Int,
			Length = coordinateModel.Length,
			Shape = coordinateModel.Shape,
			Width = coordinateModel.Width,
			X = coordinateModel.X,
			Y = coordinateModel.Y,
			Z = coordinateModel.Z
		};
		// Connector data carries extra fields that plain coordinates lack.
		if (coordinateModel is ConnectorData connectorData)
		{
			// The cast keeps the underlying number, so both enums must number their members the
			// same way.
			coordinateInfo.ConnectorType = (IxviDex.Entities.Data.ConnectorType)connectorData.RevitConnectorType;
			coordinateInfo.ConnectedConnectorOwnerId = connectorData.ConnectedConnectorOwnerId;
			coordinateInfo.SizesDisplay = connectorData.SizesDisplay;
			coordinateInfo.Coordinate = connectorData.Coordinate;
			coordinateInfo.OwnerUniqueId = connectorData.OwnerUniqueId;
			coordinateInfo.IsPrimary = connectorData.IsPrimary;
			if (connectorData.Sizes != null)
			{
				foreach (double size in connectorData.Sizes)
				{
					coordinateInfo.Sizes.Add(size);
				}
			}
		}
		return coordinateInfo;
	}

	internal static GeometryInfo AsGeometryInfo(this GeometryModel geometryModel)
	{
		return new GeometryInfo
		{
			CoordinateDescription = geometryModel.CoordinateDescription,
			Description = geometryModel.Description,
			GeometryType = geometryModel.GeometryType
		};
	}

	internal static CustomDataInfo AsCustomDataInfo(this CustomDataModel customDataModel)
	{
		return new CustomDataInfo
		{
			DataType = customDataModel.DataType,
			Id = customDataModel.Id,
			Name = customDataModel.Name,
			Value = customDataModel.Value
		};
	}

	internal static DimensionInfo AsDimensionInfo(this DimensionModel dimensionModel)
	{
		return new DimensionInfo
		{
			IsModifiable_Int = dimensionModel.IsModifiable_Int,
			Name = dimensionModel.Name,
			Type = dimensionModel.Type,
			UnitType = dimensionModel.UnitType,
			Value = dimensionModel.Value
		};
	}

	private static double GetWeightInPounds(double? weightInKilograms)
	{
		// A null weight counts as zero. For example, 10 kilograms converts to about 22.05 pounds.
		return new Weight(weightInKilograms ?? 0.0, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
	}
}

/*
 * Base for data component definitions: each subclass fixes a DataComponent, a display name and a
 * filter over ItemDataSet, and two definitions are equal only when both runtime type and Component
 * match.
 */
using BradeLia.Data;
using BradeLia.Revit.Extensions;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DataMapper
{
	public abstract class DataComponentDefinition : IEquatable<DataComponentDefinition>
	{
		public abstract DataComponent Component { get; }
		public abstract Func<ItemDataSet, bool> ComponentFilterPasses { get; }
		public abstract string Name { get; }
		
		public override bool Equals(object obj)
		{
			return Equals(obj as DataComponentDefinition);
		}

		public bool Equals(DataComponentDefinition other)
		{
			return other != null &&
				   this.GetType() == other.GetType() &&
				   this.Component == other.Component;
		}

		public override int GetHashCode()
		{
			// Hashes only Component, which agrees with Equals; different subclasses sharing a
			// Component get the same hash but stay unequal.
			return 1077228416 + this.Component.GetHashCode();
		}

		public static bool operator ==(DataComponentDefinition left, DataComponentDefinition right)
		{
			return EqualityComparer<DataComponentDefinition>.Default.Equals(left, right);
		}

		public static bool operator !=(DataComponentDefinition left, DataComponentDefinition right)
		{
			return !(left == right);
		}
	}
}

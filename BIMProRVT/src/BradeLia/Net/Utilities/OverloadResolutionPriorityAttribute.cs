namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// The compiler's own attribute (declared in .NET 9 and later, read by C# 13 and later): among
	/// applicable overloads, those with the higher priority win. This project targets .NET 8, which
	/// lacks it; IViewModel uses it so that Get&lt;string&gt;(nameof(Prop)) takes the property name
	/// and SetNotify(value, null) means no other property.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
	internal sealed class OverloadResolutionPriorityAttribute : Attribute
	{
		public OverloadResolutionPriorityAttribute(int priority)
		{
			Priority = priority;
		}

		public int Priority { get; }
	}
}

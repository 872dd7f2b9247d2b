/*
 * Holds one family type row for a view model: category, family and type names, a calculated form
 * type group and a user-chosen form type override, each form type paired with a read-only
 * description. Equality, hashing and both operators go only through one lazily built key of the
 * three names, so two rows with different form types still compare equal. The override's FormType
 * is what IFormTypeOverride reports as user specified.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ObroLix.DrawingAndProductivity.DataModel
{
	public class FamilyView :
		IViewModel,
		IEquatable< FamilyView >,
		IFormTypeOverride
	{
		private Lazy< string > keyInializer;

		public FamilyView( )
		{
			// Built on the first read of Key and then fixed; a null name adds nothing, so Category
			// "Pipes", FamilyName null and Type "T1" give "Pipes||T1".
			this.keyInializer = new Lazy< string >( ( ) => this.Category + "|" + this.FamilyName + "|" + this.Type );
		}

		#region properties

		public string Category { get; set; }

		public string FamilyName { get; set; }

		public string Type { get; set; }

		public Elements.FormTypeGroup CalculatedFormType
		{
			get => this.Get( ( ) => Elements.FormTypeGroup.None );

			set => this.SetNotify( value,
								   nameof( this.CalculatedFormTypeDescription ),
								   nameof( this.CalculatedFormType ) );
		}
		public string CalculatedFormTypeDescription => this.CalculatedFormType.GetDescription();

		public FormTypeMapOptions FormTypeOverride
		{
			get => this.Get( ( ) => FormTypeMapOptions.None );

			// The description's name is passed with the property's own because the description is
			// computed from this value and has no setter.
			set => this.SetNotify( value,
								   nameof( this.FormTypeOverrideShortDescription ),
								   nameof( this.FormTypeOverride ) );
		}
		public string FormTypeOverrideShortDescription => this.FormTypeOverride.ShortDescription;

		#endregion properties

		#region methods

		public FamilyView CloneFamilyView( ) =>

			new FamilyView
			{
				Category = this.Category,
				FamilyName = this.FamilyName,
				Type = this.Type,
				CalculatedFormType = this.CalculatedFormType,
				FormTypeOverride = this.FormTypeOverride
			};

		#endregion methods

		#region IEquatable

		public string Key => this.keyInializer.Value;

		public override bool Equals( object obj ) => this.Equals( obj as FamilyView );

		public bool Equals( FamilyView other ) => other != null && this.Key == other.Key;

		public override int GetHashCode( )
		{
			int hashCode = 990326508;

			hashCode = hashCode + EqualityComparer< string >.Default.GetHashCode( this.Key );
			return hashCode;
		}

		public static bool operator ==( FamilyView left, FamilyView right ) => EqualityComparer< FamilyView >.Default.Equals( left, right );

		public static bool operator !=( FamilyView left, FamilyView right ) => !(left == right);

		#endregion IEquatable

		#region IFormTypeOverride

		FormType IFormTypeOverride.UserSpecifiedFormType => this.FormTypeOverride.FormType;

		#endregion IFormTypeOverride
	}
}

/*
 * Holds one fabrication part row for a view model: its identity strings, a calculated form type
 * group and a user-chosen form type override, each paired with a read-only description. Identity
 * is a lazily built key from ItemCustomID and FamilyName, which Equals, GetHashCode and both
 * operators share, so the form type values never affect equality. The override is what
 * IFormTypeOverride reports as the form type a user specified.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;

namespace ObroLix.DrawingAndProductivity.DataModel
{
	public class FabPartView :
		IViewModel,
		IEquatable< FabPartView >,
		IFormTypeOverride

	{
		private Lazy< string > keyInializer;

		public FabPartView( )
		{
			// The key is built once, on the first read of Key; e.g. ItemCustomID "A1" and
			// FamilyName "Duct" give "A1|Duct", and setting either property afterwards leaves Key
			// unchanged.
			this.keyInializer = new Lazy< string >( ( ) => this.ItemCustomID + "|" + this.FamilyName );
		}

		#region properties

		public string ItemCustomID { get; set; }
		public string FamilyName { get; set; }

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

			set => this.SetNotify( value,
								   nameof( this.FormTypeOverrideShortDescription ),
								   nameof( this.FormTypeOverride ) );
		}
		public string FormTypeOverrideShortDescription => this.FormTypeOverride.ShortDescription;

		#endregion properties

		#region methods

		/// <summary>
		/// Copies through the setters, so the clone gets its own lazy key, built from the copied
		/// strings when it is first read.
		/// </summary>
		public FabPartView CloneFabPartView( ) =>

			new FabPartView
			{
				ItemCustomID = this.ItemCustomID,
				FamilyName = this.FamilyName,
				CalculatedFormType = this.CalculatedFormType,
				FormTypeOverride = this.FormTypeOverride
			};

		#endregion methods

		#region Implement IEquatable

		public string Key => this.keyInializer.Value;

		public override bool Equals( object obj ) => this.Equals( obj as FabPartView );

		public bool Equals( FabPartView other ) => other != null && this.Key == other.Key;

		public override int GetHashCode( )
		{
			int hashCode = 990326508;

			hashCode = hashCode + EqualityComparer< string >.Default.GetHashCode( this.Key );
			return hashCode;
		}

		public static bool operator ==( FabPartView left, FabPartView right ) => EqualityComparer< FabPartView >.Default.Equals( left, right );

		public static bool operator !=( FabPartView left, FabPartView right ) => !(left == right);

		#endregion Implement IEquatable

		#region IFormTypeOverride

		FormType IFormTypeOverride.UserSpecifiedFormType => this.FormTypeOverride.FormType;

		#endregion IFormTypeOverride
	}
}

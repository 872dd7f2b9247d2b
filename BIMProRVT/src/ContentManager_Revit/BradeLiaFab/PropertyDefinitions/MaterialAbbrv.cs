/*
 * Builds an upper-case abbreviation from an element's material name: the initial of each word,
 * followed by every digit in the name.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Data;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using static BradeLia.Revit.PropertyData.PropDefs;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class MaterialAbbrv : BradeLiaFab_PropertyDefinition<string>
	{
		public MaterialAbbrv( ) : base ( new PropertyKey ( MaterialAbbrv.Type , "MaterialAbbrv" , new List<string>() )) { }
		public const string Type = "BradeLiaFabProperty_MaterialAbbrv";
		/// <summary>
		/// Takes the first letter of each word, ignoring digits, then appends all digits,
		/// upper-cased; "Carbon Steel 304" gives "CS304".
		/// </summary>
		public override string ReadPropertyValue( Element source , Element prop = null )
		{
			var returnValue = string.Empty;
			// A missing property or a blank name skips the build and returns empty.
			var materialName = BradeLia.Revit.PropertyData.PropDefs.BradeLiaFabDefaults.MaterialName.GetProperty( source )?.DisplayValue;
			if( ! string.IsNullOrWhiteSpace( materialName) )
			{
				var nameChars = materialName.ToList();
			
				// Digits are removed before splitting, so a word such as "304L" contributes "L" as
				// its initial, while its digits are added later.
				var characters = string.Join( "" , nameChars.Where( c => ! char.IsDigit( c ) ) );
				// Splits on dashes, spaces and underscores, with empty words dropped.
				var wordsInName = characters.Split( new[] { "-" , " " , "-" , "_" } , System.StringSplitOptions.RemoveEmptyEntries );
				foreach( var name in wordsInName )
				{
					// No word is empty, because empty entries are removed, so reading index 0
					// cannot fail.
					returnValue += name[0];
				}
				string numbers = string.Empty;
				// Digits are taken from the whole original name in order, so "A1 B2" gives "AB12".
				foreach( var number in materialName )
				{
					if( char.IsDigit( number ) )
						numbers += number;
				}

				returnValue = ( returnValue + numbers ).ToUpper();
			}
			return returnValue;
		}
	}
}

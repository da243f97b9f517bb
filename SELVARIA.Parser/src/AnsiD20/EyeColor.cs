/*
 * Maps three- and two-letter eye color codes to display names. The table is built once in the
 * static constructor, and lookups are case-sensitive.
 */
using System.Collections.Generic;

namespace SELVARIA.AnsiD20
{
	public static class EyeColor
	{
		private static readonly Dictionary<string, string> eyeColor;
		
		static EyeColor() {
			var d = new Dictionary<string, string>();
			
			d.Add( "BLK", "Black" );
			d.Add( "BLU", "Blue" );
			d.Add( "BRO", "Brown" );
			d.Add( "BRN", "Brown" );
			d.Add( "GRY", "Gray" );
			d.Add( "GRN", "Green" );
			d.Add( "HAZ", "Hazel" );
			d.Add( "MAR", "Maroon" );
			d.Add( "PNK", "Pink" );
			d.Add( "DIC", "Dichromatic" );
			d.Add( "UNK", "Unknown" );
			d.Add( "BK",  "Black" );
			d.Add( "BL",  "Blue" );
			d.Add( "BR",  "Brown" );
			d.Add( "GY",  "Gray" );
			d.Add( "VI",  "Violet" );
			
			eyeColor = d;
		}

		/// <summary>
		/// Returns the code itself when it is unknown; for example, "XYZ" stays "XYZ". A null code
		/// makes the dictionary throw ArgumentNullException.
		/// </summary>
		public static string GetColor( string colorCode ) {
			string color;
			if ( eyeColor.TryGetValue( colorCode, out color ) ) {
				return color;
			}
			return colorCode;
		}

		public static bool Contains( string colorCode ) {
			return eyeColor.ContainsKey( colorCode );
		}
	}
}

/*
 * Holds a fixed table of GS1 application identifier codes, each paired with a length and a
 * variable-length flag, and finds which entry a scanned text begins with. The table is built once,
 * on the first read of FullList. GetFirstIdentifier walks it in list order and returns the first
 * entry whose code is a case-insensitive prefix of the text. Codes ending in "y" stand for ten
 * codes, with the y replaced by each digit from 0 to 9. The lookup only identifies the leading
 * code; it neither cuts the text nor reads the data that follows it.
 */
using System;
using System.Collections.Generic;

namespace Warehouse.Controls.BarcodeScanner
{
	/// <summary>
	/// One entry of the table; all its properties have public setters, so a caller holding an entry
	/// taken from FullList can change shared data.
	/// </summary>
	public class Gs1Identifier
	{
		/// <summary>
		/// Backing field for the lazily built table; it stays null until FullList is first read.
		/// </summary>
		private static List<Gs1Identifier> _fullList;
		public static List<Gs1Identifier> FullList
		{
			// Builds the list on the first read and returns the same instance on every later read,
			// so any change a caller makes to the returned list or its entries is seen by all
			// later lookups.
			get 
			{
				// http://www.gs1.se/en/guidelines/Identifiers/identifierlistnumericalorder/

				if (_fullList == null)
				{
					// Because the lookup takes the first prefix match, no entry may be preceded by
					// a shorter code that is a prefix of it, or the longer code could never be
					// returned. In this table no two-digit code is a prefix of a longer one; for
					// example, "30" and "310y" already differ in their second digit.
					_fullList = new List<Gs1Identifier>()
					{
						new Gs1Identifier() { Code = "00", Length = 18},
						new Gs1Identifier() { Code = "01", Length = 14},
						new Gs1Identifier() { Code = "02", Length = 14},

						new Gs1Identifier() { Code = "10", Length = 20, VariableLength = true},
						new Gs1Identifier() { Code = "11", Length = 6}, 
						new Gs1Identifier() { Code = "12", Length = 6},
						new Gs1Identifier() { Code = "13", Length = 6},  
						new Gs1Identifier() { Code = "15", Length = 6},  
						new Gs1Identifier() { Code = "17", Length = 6},  

						new Gs1Identifier() { Code = "20", Length = 2}, 

						new Gs1Identifier() { Code = "21", Length = 20, VariableLength = true}, 
						new Gs1Identifier() { Code = "22", Length = 29, VariableLength = true}, 
						new Gs1Identifier() { Code = "23n", Length = 19, VariableLength = true}, 

						new Gs1Identifier() { Code = "240", Length = 30, VariableLength = true}, 
						new Gs1Identifier() { Code = "241", Length = 30, VariableLength = true}, 
						new Gs1Identifier() { Code = "242", Length = 6, VariableLength = true}, 
						new Gs1Identifier() { Code = "243", Length = 20, VariableLength = true}, 

						new Gs1Identifier() { Code = "250", Length = 30, VariableLength = true}, 
						new Gs1Identifier() { Code = "251", Length = 30, VariableLength = true}, 
						new Gs1Identifier() { Code = "253", Length = 17, VariableLength = true}, 
						new Gs1Identifier() { Code = "254", Length = 20, VariableLength = true}, 
						new Gs1Identifier() { Code = "255", Length = 25, VariableLength = true}, 
	
						new Gs1Identifier() { Code = "30", Length = 8, VariableLength = true}, 
						
						new Gs1Identifier() { Code = "310y", Length = 6},
						new Gs1Identifier() { Code = "311y", Length = 6},
						new Gs1Identifier() { Code = "312y", Length = 6},
						new Gs1Identifier() { Code = "313y", Length = 6},
						new Gs1Identifier() { Code = "314y", Length = 6},
						new Gs1Identifier() { Code = "315y", Length = 6},
						new Gs1Identifier() { Code = "316y", Length = 6},

						new Gs1Identifier() { Code = "320y", Length = 6},
						new Gs1Identifier() { Code = "321y", Length = 6},
						new Gs1Identifier() { Code = "322y", Length = 6},
						new Gs1Identifier() { Code = "323y", Length = 6},
						new Gs1Identifier() { Code = "324y", Length = 6},
						new Gs1Identifier() { Code = "325y", Length = 6},
						new Gs1Identifier() { Code = "326y", Length = 6},
						new Gs1Identifier() { Code = "327y", Length = 6},
						new Gs1Identifier() { Code = "328y", Length = 6},
						new Gs1Identifier() { Code = "329y", Length = 6},
						
						new Gs1Identifier() { Code = "330y", Length = 6},
						new Gs1Identifier() { Code = "331y", Length = 6},
						new Gs1Identifier() { Code = "332y", Length = 6},
						new Gs1Identifier() { Code = "333y", Length = 6},
						new Gs1Identifier() { Code = "334y", Length = 6},
						new Gs1Identifier() { Code = "335y", Length = 6},
						new Gs1Identifier() { Code = "336y", Length = 6},

						new Gs1Identifier() { Code = "340y", Length = 6},
						new Gs1Identifier() { Code = "341y", Length = 6},
						new Gs1Identifier() { Code = "342y", Length = 6},
						new Gs1Identifier() { Code = "343y", Length = 6},
						new Gs1Identifier() { Code = "344y", Length = 6},
						new Gs1Identifier() { Code = "345y", Length = 6},
						new Gs1Identifier() { Code = "346y", Length = 6},
						new Gs1Identifier() { Code = "347y", Length = 6},
						new Gs1Identifier() { Code = "348y", Length = 6},
						new Gs1Identifier() { Code = "349y", Length = 6},
						
						new Gs1Identifier() { Code = "350y", Length = 6},
						new Gs1Identifier() { Code = "351y", Length = 6},
						new Gs1Identifier() { Code = "352y", Length = 6},
						new Gs1Identifier() { Code = "353y", Length = 6},
						new Gs1Identifier() { Code = "354y", Length = 6},
						new Gs1Identifier() { Code = "355y", Length = 6},
						new Gs1Identifier() { Code = "356y", Length = 6},
						new Gs1Identifier() { Code = "357y", Length = 6},

						new Gs1Identifier() { Code = "360y", Length = 6},
						new Gs1Identifier() { Code = "361y", Length = 6},
						new Gs1Identifier() { Code = "362y", Length = 6},
						new Gs1Identifier() { Code = "363y", Length = 6},
						new Gs1Identifier() { Code = "364y", Length = 6},
						new Gs1Identifier() { Code = "365y", Length = 6},
						new Gs1Identifier() { Code = "366y", Length = 6},
						new Gs1Identifier() { Code = "367y", Length = 6},
						new Gs1Identifier() { Code = "368y", Length = 6},
						new Gs1Identifier() { Code = "369y", Length = 6},

						new Gs1Identifier() { Code = "37", Length = 8, VariableLength = true}, 

						new Gs1Identifier() { Code = "390y", Length = 15, VariableLength = true},
						new Gs1Identifier() { Code = "391y", Length = 18, VariableLength = true},
						new Gs1Identifier() { Code = "392y", Length = 15, VariableLength = true},
						new Gs1Identifier() { Code = "393y", Length = 18, VariableLength = true},

						new Gs1Identifier() { Code = "400", Length = 30, VariableLength = true},
						new Gs1Identifier() { Code = "401", Length = 30, VariableLength = true},
						new Gs1Identifier() { Code = "402", Length = 17},
						new Gs1Identifier() { Code = "403", Length = 30, VariableLength = true},
						
						new Gs1Identifier() { Code = "410", Length = 13}, 
						new Gs1Identifier() { Code = "411", Length = 13},
						new Gs1Identifier() { Code = "412", Length = 13},
						new Gs1Identifier() { Code = "413", Length = 13},
						new Gs1Identifier() { Code = "414", Length = 13},

						new Gs1Identifier() { Code = "420", Length = 20, VariableLength = true},
						new Gs1Identifier() { Code = "421", Length = 15, VariableLength = true},
						new Gs1Identifier() { Code = "422", Length = 3}, 
						new Gs1Identifier() { Code = "423", Length = 15, VariableLength = true},
						new Gs1Identifier() { Code = "424", Length = 3}, 
						new Gs1Identifier() { Code = "425", Length = 3}, 
						new Gs1Identifier() { Code = "426", Length = 3}, 
						
						new Gs1Identifier() { Code = "7001", Length = 13},
						new Gs1Identifier() { Code = "7002", Length = 30, VariableLength = true},
						new Gs1Identifier() { Code = "7003", Length = 10},
						new Gs1Identifier() { Code = "7004", Length = 4, VariableLength = true},
						new Gs1Identifier() { Code = "703n", Length = 30, VariableLength = true},

						new Gs1Identifier() { Code = "8001", Length = 14}, 
						new Gs1Identifier() { Code = "8002", Length = 20, VariableLength = true},
						new Gs1Identifier() { Code = "8003", Length = 30, VariableLength = true},
						new Gs1Identifier() { Code = "8004", Length = 30, VariableLength = true},
						new Gs1Identifier() { Code = "8005", Length = 6}, 
						new Gs1Identifier() { Code = "8006", Length = 18},
						new Gs1Identifier() { Code = "8007", Length = 30, VariableLength = true}, 
						new Gs1Identifier() { Code = "8008", Length = 12, VariableLength = true},
						new Gs1Identifier() { Code = "8018", Length = 18},
						new Gs1Identifier() { Code = "8020", Length = 25, VariableLength = true},
						new Gs1Identifier() { Code = "8100", Length = 6},
						new Gs1Identifier() { Code = "8101", Length = 10},
						new Gs1Identifier() { Code = "8102", Length = 2},
						new Gs1Identifier() { Code = "8110", Length = 30, VariableLength = true},
						new Gs1Identifier() { Code = "8200", Length = 70, VariableLength = true},

						new Gs1Identifier() { Code = "90", Length = 30, VariableLength = true},
						new Gs1Identifier() { Code = "91", Length = 90, VariableLength = true}, 
						new Gs1Identifier() { Code = "92", Length = 90, VariableLength = true},
						new Gs1Identifier() { Code = "93", Length = 90, VariableLength = true},
						new Gs1Identifier() { Code = "94", Length = 90, VariableLength = true},
						new Gs1Identifier() { Code = "95", Length = 90, VariableLength = true},
						new Gs1Identifier() { Code = "96", Length = 90, VariableLength = true},
						new Gs1Identifier() { Code = "97", Length = 90, VariableLength = true},
						new Gs1Identifier() { Code = "98", Length = 90, VariableLength = true},
						new Gs1Identifier() { Code = "99", Length = 90, VariableLength = true},
					};
				}
				return _fullList;
			}
		}

		/// <summary>
		/// Returns the table entry whose code begins txt, or null for null, empty or unmatched
		/// text. For example, "3102000123" reaches "310y", tries "3100" and "3101", then matches
		/// "3102" and returns that entry with Length 6. "0112345678901231" skips "00" and returns
		/// the "01" entry with Length 14.
		/// </summary>
		public static Gs1Identifier GetFirstIdentifier(string txt)
		{
			// Null and empty text are rejected before any StartsWith call, which would throw on a
			// null string.
			if (string.IsNullOrEmpty(txt))
				return null;

			// Scans in list order and stops at the first hit, so earlier entries win when several
			// codes could match.
			foreach (var identifier in FullList)
			{
				// A trailing "y" marks a placeholder digit; all other codes, including those
				// ending in "n", are compared as literal text.
				if (identifier.Code.EndsWith("y"))
				{
					// Tries each digit from 0 to 9 in place of the y, so one entry covers ten
					// codes, such as "3100" through "3109".
					for (int i = 0; i < 10; i++)
					{
						// Drops the last character and appends i; for example, "320y" with i = 4
						// gives "3204".
						var fixedCode = $"{identifier.Code.Substring(0, identifier.Code.Length - 1)}{i}";
						// The case-insensitive comparison only affects letters; digit prefixes are
						// compared exactly.
						if (txt.StartsWith(fixedCode, StringComparison.OrdinalIgnoreCase))
							return identifier;
					}
				}
				else if (txt.StartsWith(identifier.Code, StringComparison.OrdinalIgnoreCase))
					return identifier;

			}

			// Reached when no entry matched, so callers must handle null here as well as for null
			// or empty input.
			return null;
		}

		/// <summary>
		/// Prefix compared against the scanned text; it may end in the "y" placeholder handled by
		/// GetFirstIdentifier.
		/// </summary>
		public string Code { get; set; }
		/// <summary>
		/// Stored as given in the table; GetFirstIdentifier matches on Code alone and never reads
		/// this value.
		/// </summary>
		public int Length { get; set; }
		/// <summary>
		/// Set to true on some table entries and false by default; like Length, it plays no part in
		/// the lookup.
		/// </summary>
		public bool VariableLength { get; set; }

	}
}

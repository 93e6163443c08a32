using System.Text.RegularExpressions;

namespace LordeVan.MiddleTier.Utilities
{
	/// <summary>
	/// Canadian postal codes (A1A 1A1) are kept in the database's zip and plus4 columns: the first three characters (the
	/// forward sortation area) as the zip, the last three as the plus4. US zips pass through unchanged.
	/// </summary>
	public static class AddressUtility
	{
		public class Zip
		{
			public string zip { get; set; }
			public string plus4 { get; set; }
		}

		/// <summary>
		/// \s* lets the halves be joined or spaced, so "a1a1a1" matches too; output is upper-cased.
		/// </summary>
		private static readonly Regex CANADIAN_POSTAL_CODE = new Regex(@"^([A-Za-z]\d[A-Za-z])\s*(\d[A-Za-z]\d)$");
		private static readonly Regex CANADIAN_FSA = new Regex(@"^[A-Za-z]\d[A-Za-z]$");
		private static readonly Regex CANADIAN_LDU = new Regex(@"^\d[A-Za-z]\d$");

		/// <summary>
		/// Turns a postal code as entered (A1A 1A1) into its database form (zip A1A, plus4 1A1)
		/// </summary>
		public static Zip UnformatZipFromCanadaIfApplicable(string zip, string plus4 = null)
		{
			// The zip is trimmed before matching. A null or non-Canadian zip returns with zip and
			// plus4 exactly as passed.
			Match match = zip == null ? null : CANADIAN_POSTAL_CODE.Match(zip.Trim());
			if (match != null && match.Success)
				return new Zip { zip = match.Groups[1].Value.ToUpper(), plus4 = match.Groups[2].Value.ToUpper() };

			return new Zip { zip = zip, plus4 = plus4 };
		}

		/// <summary>
		/// Turns a database zip and plus4 (A1A, 1A1) back into the postal code as shown (A1A 1A1)
		/// </summary>
		public static Zip FormatZipForCanadaIfApplicable(string dbZip, string dbPlus4 = null)
		{
			string zip = dbZip?.Trim();
			string plus4 = dbPlus4?.Trim();
			// The split database form is tried first. A full code kept in zip alone is also joined
			// below, and plus4 is dropped.
			if (zip != null && plus4 != null && CANADIAN_FSA.IsMatch(zip) && CANADIAN_LDU.IsMatch(plus4))
				return new Zip { zip = zip.ToUpper() + " " + plus4.ToUpper(), plus4 = null };

			Match match = zip == null ? null : CANADIAN_POSTAL_CODE.Match(zip);
			if (match != null && match.Success)
				return new Zip { zip = match.Groups[1].Value.ToUpper() + " " + match.Groups[2].Value.ToUpper(), plus4 = null };

			// Returns the untrimmed originals.
			return new Zip { zip = dbZip, plus4 = dbPlus4 };
		}
	}
}

/*
 * Key names for fields read from an MRZ; DocumentNumber uses the key "LicenseNumber", so a
 * document number is stored under the same key as a license number.
 */
namespace SELVARIA.MRZ
{
	static class MrzFields
	{
		public static string DocumentType = "DocumentType";
		public static string CountryCode = "CountryCode";
		public static string DocumentNumber = "LicenseNumber";
		public static string DateOfBirth = "DateOfBirth";
		public static string Gender = "Gender";
		public static string ExpirationDate = "ExpirationDate";
		public static string Nationality = "Nationality";
		public static string LastName = "LastName";
		public static string FirstName = "FirstName";
		public static string MiddleName = "MiddleName";
		public static string JC = "JC";
	}
}

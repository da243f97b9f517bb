/*
 * Wraps a dictionary of parsed card fields and presents it as normalized identity properties, each
 * one recomputed on every read. Most properties read through GetAnyValue over an ordered list of
 * fallback keys. They then derive whatever is missing from other fields, such as by splitting the
 * full name or by mapping between IIN and jurisdiction code through tables that the static
 * constructor builds from a tab-separated resource. Where a Schema subclass is registered for the
 * resolved JurisdictionCode, GetSchema hands it name, address and license values to adjust through
 * ref parameters. ToDictionary flattens every DataMember property to strings.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using SELVARIA.AnsiD20;
using SELVARIA.Schemas;

// ReSharper disable RedundantStringFormatCall
#endregion

namespace SELVARIA {
    /// <summary>
    /// This class implements a proxy that is IAbstractIdentity
    /// </summary>
    /// <remarks>
    /// The properties pertain to the AAMVA specification.
    /// </remarks>
    public class IdentityCardPresenter : IAamvaDriverLicense, IAbstractIdentity {

        private const string suffixPattern = @"([\$\s@,])(?<suffix>JR|SR|JR\.|SR\.|II|III|IV|MD|PHD|PH\.D|M\.D\.|4TH|2ND|3RD|1ST|4TH|IV|5TH|6TH|7TH|VII|8TH|VIII|9TH)([\$\s@,]|$)";
        /// <summary>
        /// Built once by the static constructor and shared by every instance. Resource column 0
        /// maps to column 2 here, column 1 maps to column 0 in _jciin, and column 0 maps to column
        /// 1 in _iinjc.
        /// </summary>
        private static readonly Dictionary<string, string> _iinIssuer;
        private static readonly Dictionary<string, string> _jciin;
        private static readonly Dictionary<string, string> _iinjc;
        /// <summary>
        /// Maps a jurisdiction code to one Schema instance that all presenters share, so any state
        /// a schema keeps is shared across cards.
        /// </summary>
        private static readonly Dictionary<string, Schema> _schemas;
        /// <summary>
        /// MiddleName checks this list with an exact, case-sensitive Contains, so a middle name of
        /// "jr" is kept while "JR" is cleared, unlike the case-insensitive pattern above.
        /// </summary>
        internal static string[] suffixes = new[] {
                                                       "JR",
                                                       "SR",
                                                       "JR.",
                                                       "SR.",
                                                       "II",
                                                       "III",
                                                       "IV",
                                                       "MD",
                                                       "PHD",
                                                       "PH.D",
                                                       "M.D.",
                                                       "4TH",
                                                       "2ND",
                                                       "3RD",
                                                       "1ST",
                                                       "4TH",
                                                       "5TH",
                                                       "6TH",
                                                       "7TH",
                                                       "VII",
                                                       "8TH",
                                                       "VIII",
                                                       "9TH",
                                                   };
        /// <summary>
        /// Trimmed off both ends of derived names to remove delimiters left behind when a name is
        /// split or a suffix is replaced.
        /// </summary>
        internal static readonly char[] nameSeparators = new[] { ',', '$', '@', ' ' }; // spaces for first and middle names

        /// <summary>
        /// Holds the caller's dictionary itself, not a copy; since no value is cached, later
        /// changes to it show up in every property.
        /// </summary>
        readonly Dictionary<string, string> _parsed;

        /// <summary>
        /// Schemas are loaded before the IIN tables are read. Dictionary.Add throws on a repeated
        /// key, so a duplicate IIN or jurisdiction code in the resource, or two schemas with the
        /// same code, makes type initialization fail.
        /// </summary>
        static IdentityCardPresenter() {

            _schemas = LoadSchemaClasses();

            _iinIssuer = new Dictionary<string, string>();
            _jciin = new Dictionary<string, string>();
            _iinjc = new Dictionary<string, string>();

            // The inner split also drops a trailing carriage return and empty columns, so each
            // non-empty line needs at least three tab-separated values or indexing parts[2]
            // throws.
            foreach (var line in AamvaParserResources.dliin.Split('\n')) {
                if (!String.IsNullOrEmpty(line)) {
                    var parts = line.Split(new[] { '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    _iinIssuer.Add(parts[0], parts[2]);
                    _jciin.Add(parts[1], parts[0]);
                    _iinjc.Add(parts[0], parts[1]);
                }
            }
        }

        /// <summary>Initializes a new instance of the <see cref="IdentityCardPresenter"/> class.</summary>
        /// <param name="fields">The fields.</param>
        public IdentityCardPresenter(Dictionary<string, string> fields) {
            Contract.Requires(fields != null);
            _parsed = fields;
        }

        public Dictionary<string, string> ParsedFields {
            get { return _parsed; }
        }

        /// <summary>
        /// Builds a fresh instance over a new empty dictionary on each read, so callers never share
        /// one mutable empty object; every lookup then falls back to its default.
        /// </summary>
        public static IdentityCardPresenter Empty {
            get { return new IdentityCardPresenter(new Dictionary<string, string>()); }
        }

        [DataMember]
        public string Specification { get; set; }

        [DataMember]
        public Guid ParserGuid { get; set; }

        [DataMember]
        public string DocumentType {
            get { return GetDocumentType(); }
        }

        string GetDocumentType() {
            return GetAnyValue("DTYPE");
        }

        [DataMember]
        public string CountryCode {
            get {
                // Uses the explicit field first; otherwise the Country name is converted, and if
                // that gives nothing but Country itself passes IsValid, Country is returned
                // unchanged as the code.
                string code = GetAnyValue("CountryCode");

                if (String.IsNullOrEmpty(code)) {
                    code = ISO3166Alpha3Converter.ToCode(Country);

                    if (String.IsNullOrEmpty(code) && !String.IsNullOrEmpty(Country) && ISO3166Alpha3Converter.IsValid(Country))
                        return Country;
                }

                return code;
            }
        }


        [DataMember]
        public string FullName {
            get {
                // Uses the Name field as given; otherwise it joins the parts with spaces. Dollar
                // and at signs become commas, one pass collapses doubled commas, and separators
                // are trimmed, so "SMITH$JOHN$$" becomes "SMITH,JOHN,,", then "SMITH,JOHN,", then
                // "SMITH,JOHN".
                var name = GetAnyValue("Name");

                if (String.IsNullOrEmpty(name))
                    name = string.Format("{0} {1} {2} {3}", FirstName, MiddleName, LastName, NameSuffix).Trim();

                return Regex.Replace(name, @"[\$@]", ",").Replace(",,", ",").Trim(nameSeparators);
            }
        }


        [DataMember]
        public string LastName {
            get {
                // Falls back to splitting the full name when no LastName field exists. Suffix
                // removal swaps the suffix for a space, so "SMITH JR" becomes "SMITH " and then
                // "SMITH".
                var name = GetAnyValue("LastName").Trim();

                if (String.IsNullOrEmpty(name))
                    name = GetLastName().Trim();

                return RemoveSuffix(name).Trim(nameSeparators);
            }
        }


        [DataMember]
        public string FirstName {
            get {
                // Tries the FirstName field, then the first word of GivenName, then the split of
                // the full name.
                var name = GetAnyValue("FirstName").Trim();

                if (String.IsNullOrEmpty(name)) {
                    name = GetFirstNameFromGivenName().Trim();
                    if (String.IsNullOrEmpty(name))
                        name = GetFirstNameFromFullName().Trim();
                }

                return RemoveSuffix(name).Trim(nameSeparators);
            }
        }


        [DataMember]
        public string MiddleName {
            get {
                // Only the full-name fallback is cleared when it equals a suffix, because it skips
                // suffix removal in the delimited case: "SMITH,JOHN JR" yields JR as the middle
                // name, which is then blanked.
                var name = GetAnyValue("MiddleName").Trim();

                if (String.IsNullOrEmpty(name)) {
                    name = GetMiddleNameFromGivenName().Trim();

                    if (String.IsNullOrEmpty(name)) {
                        name = GetMiddleNameFromFullName().Trim();

                        if (suffixes.Contains(name))
                            name = String.Empty;
                    }
                }

                // Any NONE text is removed case-insensitively, even inside a longer name.
                return Regex.Replace(RemoveSuffix(name).Trim(nameSeparators), @"NONE", "", RegexOptions.IgnoreCase);
            }
        }


        [DataMember]
        public string NameSuffix {
            get {
                // Uses the explicit field, else schema or pattern extraction through GetSuffix,
                // and strips NONE as MiddleName does.
                var suffix = GetAnyValue("NameSuffix");

                if (String.IsNullOrEmpty(suffix))
                    suffix = GetSuffix();

                return Regex.Replace(suffix, @"NONE", "", RegexOptions.IgnoreCase);
            }
        }


        [DataMember]
        public string Address1 {
            get {
                // The mailing address wins over the residence address, and a schema for the
                // resolved jurisdiction may then rewrite the value through ref.
                var address = GetAnyValue("MailingAddress", "ResidenceAddress1");

                Schema schema = GetSchema();
                if (schema != null) {
                    schema.Address1(this, ref address);
                }

                return address;
            }
        }


        [DataMember]
        public string Address2 {
            get { return GetAnyValue("Address2", "MailingAddress2", "ResidenceAddress2"); }
        }


        [DataMember]
        public string City {
            get { return GetAnyValue("MailingCity", "ResidenceCity"); }
        }


        [DataMember]
        public string JurisdictionCode {
            get {
                // Reads the code fields directly and, only when all are empty, maps the IIN field
                // through _iinjc; a missing entry leaves jc null, which becomes an empty string.
                // GetSchema depends on this property, and this property never consults a schema,
                // so the two cannot loop.
                var jc = GetJC();

                if (String.IsNullOrEmpty(jc)) {
                    var iin = GetIIN();
                    
                    if (!String.IsNullOrEmpty(iin))
                        _iinjc.TryGetValue(iin, out jc);
                }

                return jc ?? string.Empty;
            }
        }

        /// <summary>
        /// Keys are tried in order, so a mailing jurisdiction beats the residence one, and both
        /// beat the generic JC, JurisdictionCode and State fields.
        /// </summary>
        string GetJC() {
            var jc = GetAnyValue("MailingJurisdictionCode", "ResidenceJurisdictionCode", "JC", "JurisdictionCode",
                                 "State");
            return jc;
        }


        [DataMember]
        public string PostalCode {
            // A mailing postal code shorter than five characters is replaced by the residence one.
            // If that leaves nothing, the code is taken from the end of the address line by a
            // pattern built from City and JurisdictionCode: with city ALBANY and code NY, "1 MAIN
            // ST ALBANY NY 12207" gives 12207.
            get {
                //get from parameters
                var postal = GetAnyValue("MailingPostalCode");
                if (String.IsNullOrEmpty(postal) || postal.Length < 5)
                    postal = GetAnyValue("ResidencePostalCode");

                //otherwise
                if (String.IsNullOrEmpty(postal)) {
                    //extract Zipcode from address line 
                    var line = GetAnyValue("MailingAddress", "ResidenceAddress1");
                    var pattern = City + @"\s+" + JurisdictionCode + @"\s+(?<postalCode>[\w\s]+)$";
                    var match = Regex.Match(line, pattern);
                    if (match.Success)
                        postal = match.Groups["postalCode"].Value;
                }

                return postal;
            }
        }


        [DataMember]
        public string LicenseNumber {
            get {

                // LicenseNumber is tried first. The schema's return value is ignored here:
                // whatever it writes to the ref argument is returned, so a schema that reformats
                // the number and returns false still changes it.
                var number = GetAnyValue("LicenseNumber", "CustomerIdNumber", "Cardholder");

                Schema schema = GetSchema();
                if (schema != null) {
                    schema.LicenseNumber(this, ref number);
                }

                return number;
            }
        }


        [DataMember]
        public string ClassificationCode {
            get {
                return GetAnyValue("ClassificationCode", "VehicleClass");
            }
        }
        

        [DataMember]
        public string RestrictionCode {
            get {
                return GetAnyValue("RestrictionCode");
            }
        }


        [DataMember]
        public string EndorsementsCode {
            get {
                return GetAnyValue("EndorsementsCode");
            }
        }


        /// <summary>
        /// Tries the year-first eight-digit layout and then the month-first one on the same field,
        /// returning null when neither parses; Birthdate and IssueDate follow the same two steps.
        /// </summary>
        [DataMember]
        public DateTime? ExpirationDate {
            get {
                DateTime date;
                if (DateTimeExtension.TryParseExact(GetAnyValue("ExpirationDate"), "yyyyMMdd", null, DateTimeStyles.None, out date))
                    return date;

                if (DateTimeExtension.TryParseExact(GetAnyValue("ExpirationDate"), "MMddyyyy", null, DateTimeStyles.None, out date))
                    return date;

                return null;
            }
        }


        [DataMember]
        public DateTime? Birthdate {
            get {
                DateTime date;

                if (DateTimeExtension.TryParseExact(GetAnyValue("Birthdate", "DateOfBirth"), "yyyyMMdd", null, DateTimeStyles.None, out date))
                    return date;

                if (DateTimeExtension.TryParseExact(GetAnyValue("Birthdate", "DateOfBirth"), "MMddyyyy", null, DateTimeStyles.None, out date))
                    return date;

                return null;
            }
        }


        [DataMember]
        public string Gender {
            get {
                // Matching is exact and case-sensitive, so codes 1 and 2, M and F, and the full
                // words map, while lowercase or any other value gives an empty string.
                switch (GetAnyValue("Gender")) {
                    case "MALE":
                    case "M":
                    case "1":
                        return "Male";
                    case "FEMALE":
                    case "F":
                    case "2":
                        return "Female";
                    default:
                        return String.Empty;
                }
            }
        }


        [DataMember]
        public DateTime? IssueDate {
            get {
                DateTime date;

                if (DateTimeExtension.TryParseExact(GetAnyValue("IssueDate"), "yyyyMMdd", null, DateTimeStyles.None, out date))
                    return date;

                if (DateTimeExtension.TryParseExact(GetAnyValue("IssueDate"), "MMddyyyy", null, DateTimeStyles.None, out date))
                    return date;

                return null;
            }
        }


        [DataMember]
        public string IssuedBy {
            // Goes through the IIN property, so an issuer is found even when the card carries only
            // a jurisdiction code that _jciin maps to an IIN.
            get {
                string by;
                if (_iinIssuer.TryGetValue(IIN, out by))
                    return by ?? string.Empty;

                return string.Empty;
            }
        }


        [DataMember]
        public string EyeColor {
            get {
                var str = GetAnyValue("EyeColor");
                return SELVARIA.AnsiD20.EyeColor.GetColor(str);
            }
        }


        [DataMember]
        public string Height {
            get {
                // A preformatted Height field wins. Otherwise the feet field gets an apostrophe
                // after its first digit and a closing quote, so "511" becomes 5'11", and
                // centimetres get a cm suffix, so "180" becomes "180cm".
                var ft = GetAnyValue("HeightFT");
                var cm = GetAnyValue("HeightCM");
                var format = GetAnyValue("Height");

                if (!String.IsNullOrEmpty(format)) // already formatted
                    return format;

                if (!String.IsNullOrEmpty(ft)) {
                    ft = ft.Insert(1, "'") + "\"";
                    return ft;
                }

                if (!String.IsNullOrEmpty(cm))
                    return cm + "cm";

                return format;
            }
        }


        [DataMember]
        public string Country {
            get {
                // Uses the trimmed Country field first, then a name converted from the raw
                // CountryCode field, and last a lookup by JurisdictionCode. Reading the field
                // rather than the CountryCode property keeps the two properties from calling each
                // other in a loop.
                var country = GetAnyValue("Country").Trim();

                if (String.IsNullOrEmpty(country)) {

                    var isoCode = GetAnyValue("CountryCode");

                    if (!String.IsNullOrEmpty(isoCode))
                        return ISO3166Alpha3Converter.ToCountry(isoCode);

                    return SELVARIA.AnsiD20.JC.GetCountry(JurisdictionCode);
                }

                return country;
            }
        }


        [DataMember]
        public string WeightLBS {
            // Pounds are returned as stored. Kilograms are multiplied by 2.2 and rounded to whole
            // pounds, so "80" gives "176", and a range code selects a band. Non-numeric input
            // makes Convert throw, which the catch turns into an empty string, and a range code
            // outside 0 to 9 falls through to an empty string.
            get {
                string weight;
                try {
                    weight = GetAnyValue("WeightLBS");

                    if (!String.IsNullOrEmpty(weight))
                        return weight;

                    weight = GetAnyValue("WeightKG");

                    if (!String.IsNullOrEmpty(weight))
                        return String.Format("{0:0}", Convert.ToInt32(weight)*2.2);

                    weight = GetAnyValue("WeightRange");

                    if (!String.IsNullOrEmpty(weight)) {

                        var range = Convert.ToInt32(weight);
                        switch (range) {
                            case 0:
                                return "up to 70";
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                            case 6:
                            case 7:
                                // Ranges 1 to 7 are 30 lb wide: range 1 gives 71-100, range 7
                                // gives 251-280.
                                decimal a = (range - 1)*30 + 71,
                                        b = (range)*30 + 70;
                                return String.Format("{0}-{1}", a, b);
                            case 8:
                                return "281-320";
                            case 9:
                                return "321+";
                        }
                    }

                    return String.Empty;
                } catch {
                    return String.Empty;
                }
            }
        }

        [DataMember]
        public string WeightKG {
            // Checks pounds before kilograms, so a card that has both returns converted pounds:
            // "176" divided by 2.2 gives 80, and "150" gives 68.18, formatted as 68. Range codes
            // map to fixed kilogram bands, and failures end in an empty string as in WeightLBS.
            get {
                string weight;
                try {
                    weight = GetAnyValue("WeightLBS");

                    if (!String.IsNullOrEmpty(weight))
                        return String.Format("{0:0}", Convert.ToInt32(weight)/2.2);

                    weight = GetAnyValue("WeightKG");

                    if (!String.IsNullOrEmpty(weight))
                        return weight;

                    weight = GetAnyValue("WeightRange");

                    if (!String.IsNullOrEmpty(weight)) {
                        var range = Convert.ToInt32(weight);
                        switch (range) {
                            case 0:
                                return "up to 31";
                            case 1:
                                return "32-45";
                            case 2:
                                return "46-59";
                            case 3:
                                return "60-70";
                            case 4:
                                return "71-86";
                            case 5:
                                return "87-100";
                            case 6:
                                return "101-113";
                            case 7:
                                return "114-127";
                            case 8:
                                return "128-145";
                            case 9:
                                return "146+";
                        }
                    }

                    return String.Empty;
                } catch {
                    return String.Empty;
                }
            }
        }


        [DataMember]
        public string IIN {
            get {
                // Keeps the IIN field only when _iinIssuer knows it; otherwise it looks the IIN up
                // by jurisdiction code. A failed lookup sets iin to null, and the final null check
                // then returns the raw field, so an unknown IIN with an unknown code passes
                // through unchanged.
                var iin = GetIIN();

                if (String.IsNullOrEmpty(iin) || !_iinIssuer.ContainsKey(iin)) {
                    var jc = GetJC();
                    if (!string.IsNullOrEmpty(jc))
                        _jciin.TryGetValue(jc, out iin);
                }

                return iin ?? GetIIN();
            }
        }

        string GetIIN() {
            return GetAnyValue("IIN");
        }


        [DataMember]
        public string Race {
            get {
                return GetAnyValue("Race");
            }
        }
        

        [DataMember]
        public string NamePrefix {
            get {
                // The schema is asked only when no NamePrefix field exists, and it starts from the
                // empty string.
                var prefix = GetAnyValue("NamePrefix");
                if (String.IsNullOrEmpty(prefix)) {
                    Schema schema = GetSchema();
                    if (schema != null) {
                        schema.NamePrefix(this, ref prefix);
                    }
                }
                return prefix;
            }
        }

        [DataMember]
        public string HairColor {
            get {
                var str = GetAnyValue("HairColor");
                return SELVARIA.AnsiD20.HairColor.GetColor(str);
            }
        }


        public ParserType ParserType { get; set; }

        #region Support


        /// <summary>Loads the schema classes: classes marked with <see cref="SchemaAttribute"/>.</summary>
        /// <returns></returns>
        private static Dictionary<string, Schema> LoadSchemaClasses() {
            // ReSharper disable PossibleNullReferenceException
            var collector = new Dictionary<string, Schema>();
            // Every type in this assembly that carries SchemaAttribute is created by its full
            // name, which needs a public parameterless constructor, and is stored under the
            // attribute's code.
            var classes = System.Reflection.Assembly.GetExecutingAssembly().GetTypes();
            foreach (var candidate in classes) {
                var attr = (SchemaAttribute) Attribute.GetCustomAttribute(candidate, typeof (SchemaAttribute));
                if (null != attr) {
                    var schema = (Schema)System.Reflection.Assembly.GetExecutingAssembly().CreateInstance(candidate.FullName);
                    collector.Add(attr.JC, schema);
                }
            }
            // ReSharper restore PossibleNullReferenceException
            return collector;
        }


        /// <summary>Gets schema for JC.</summary>
        /// <returns>Null or <see cref="Schema"/>.</returns>
        private Schema GetSchema() {
            // Resolves JurisdictionCode first, which may itself come from the IIN table, then
            // returns null when the code is empty or has no registered schema, so callers must
            // check for null.
            var jc = JurisdictionCode;
            if (String.IsNullOrEmpty(jc))
                return null;

            Schema schema;
            if (!_schemas.TryGetValue(jc, out schema)) {
                return null;
            }

            return schema;
        }

        /// <summary>
        /// Returns the first value that is present and non-empty, in the order given; a
        /// whitespace-only value counts as present. Absent keys give an empty string, never null,
        /// which lets callers run Trim and Split without checks.
        /// </summary>
        internal string GetAnyValue(params string[] keys) {
            Contract.Requires(keys != null);
            Contract.Ensures(null != Contract.Result<string>());
            foreach (var key in keys) {
                string value;
                if (_parsed.TryGetValue(key, out value) && !String.IsNullOrEmpty(value))
                    return value ?? String.Empty;
            }

            return String.Empty;
        }


        /// <summary>
        /// A schema hook runs first and wins when it returns true. Otherwise the Name field is
        /// split on comma, dollar and at sign into at most three parts: "SMITH$JOHN$PAUL" gives
        /// JOHN, "SMITH,JOHN PAUL" takes JOHN from the second part, and an undelimited "JOHN PAUL
        /// SMITH" gives its first word.
        /// </summary>
        protected string GetFirstNameFromFullName() {
            var fullName = GetAnyValue("Name");
            if (String.IsNullOrEmpty(fullName))
                return String.Empty;

            var schema = GetSchema();
            string first = String.Empty;
            if (schema != null && schema.FirstName(this, ref first))
                return first;

            var nameParts = fullName.Split(new[] { ',', '$', '@' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (nameParts.Length > 2) //Format: last$first$middle
                return nameParts[1];
            if (nameParts.Length > 1) //Format: last$first middle
                nameParts = nameParts[1].Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            else
                nameParts = fullName.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            return nameParts[0];
        }

        /// <summary>
        /// The schema receives the LastName field. A delimited name returns the part before the
        /// first delimiter. Otherwise the suffix is removed and the words are split into at most
        /// three parts: "JOHN PAUL SMITH JR" gives SMITH, "JOHN PAUL VAN DYKE" gives "VAN DYKE",
        /// "JOHN SMITH" gives SMITH, and a single word gives an empty string.
        /// </summary>
        protected string GetLastName() {
            var fullName = GetAnyValue("Name");
            var parsedLastName = GetAnyValue("LastName");

            var schema = GetSchema();
            if (schema != null && schema.LastName(this, ref parsedLastName))
                return parsedLastName;


            var nameParts = fullName.Split(new[] { ',', '$', '@' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (nameParts.Length > 1)
                return nameParts[0];

            nameParts = RemoveSuffix(fullName).Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (nameParts.Length > 2)
                return nameParts[2];

            if (nameParts.Length > 1)
                return nameParts[1];

            return String.Empty;
        }

        /// <summary>
        /// Replaces every match, separators included, with one space, so "SMITH,JR,JOHN" becomes
        /// "SMITH JOHN"; callers trim the result.
        /// </summary>
        internal static string RemoveSuffix(string name) {
            name = Regex.Replace(name, suffixPattern, " ", RegexOptions.IgnoreCase);

            return name;
        }

        protected string GetFirstNameFromGivenName() {
            // Splits into at most two parts, so "JOHN PAUL LEE" gives JOHN here and "PAUL LEE" as
            // the middle name.
            var nameParts = GetAnyValue("GivenName").Trim().Split(new[] { ',', ' ', '$', '@' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (nameParts.Length > 0)
                return nameParts[0];
            return String.Empty;
        }

        protected string GetMiddleNameFromGivenName() {
            var nameParts = GetAnyValue("GivenName").Trim().Split(new[] { ',', ' ', '$', '@' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (nameParts.Length == 2)
                return nameParts[1];
            return String.Empty;
        }

        /// <summary>
        /// After the schema hook, "SMITH$JOHN$PAUL" gives PAUL, and "SMITH,JOHN PAUL LEE" splits
        /// its second part in two, giving "PAUL LEE". An undelimited name has its suffix removed
        /// and needs three words, so "JOHN PAUL SMITH" gives PAUL and "JOHN SMITH" gives nothing.
        /// </summary>
        protected string GetMiddleNameFromFullName() {
            var name = GetAnyValue("Name");
            var parsedMiddleName = GetAnyValue("MiddleName"); //may be garbage in some states

            var schema = GetSchema();
            if (schema != null && schema.MiddleName(this, ref parsedMiddleName))
                return parsedMiddleName;

            var nameParts = name.Split(new[] { ',', '$', '@' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (nameParts.Length > 2) //last$first$middle
                return nameParts[2];

            if (nameParts.Length > 1) {
                nameParts = nameParts[1].Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries); //last$first middle
                if (nameParts.Length > 1)
                    return nameParts[nameParts.Length - 1];
            }
            else {
                nameParts = RemoveSuffix(name).Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries); //last first middle
                if (nameParts.Length > 2)
                    return nameParts[1];
            }


            return String.Empty;
        }

        /// <summary>
        /// A schema hook wins when it returns true. Otherwise the pattern runs on the LastName
        /// field, or on Name when that is empty, and the captured text keeps its original case, so
        /// "Smith Jr" yields Jr.
        /// </summary>
        private string GetSuffix() {
            var schema = GetSchema();

            var suffix = String.Empty;
            var name = GetAnyValue("Name");

            if (schema != null && schema.NameSuffix(this, ref suffix))
                return suffix;

            var surname = GetAnyValue("LastName");
            if (String.IsNullOrEmpty(surname))
                surname = name;

            var match = Regex.Match(surname, suffixPattern, RegexOptions.IgnoreCase);
            if (match.Success)
                suffix = match.Groups["suffix"].Value;

            return suffix ?? string.Empty;
        }

        #endregion


        ///<summary>
        ///Returns a dictionary of the data members.
        ///</summary>
        public Dictionary<string, string> ToDictionary() {
            var dict = new Dictionary<string, string>();

            // Reflects over the runtime type's public properties, so subclasses add their own, and
            // keeps only those marked DataMember, although every getter is invoked before that
            // check. Dates become en-US short dates such as 12/31/2025, a null value becomes an
            // empty string, and the try covers only the formatting and the add.
            var props = GetType().GetProperties();
            foreach (var propertyInfo in props) {
                var name = propertyInfo.Name;

                var value = propertyInfo.GetValue(this, null) ?? String.Empty;
                if (propertyInfo.GetCustomAttributes(false).OfType<DataMemberAttribute>().Any()) {
                    // In customAttributes there are all properties, not only DataMember
                    try {
                        var date = value as DateTime?;
                        dict.Add(name,
                                 date.HasValue
                                     ? date.Value.ToString("d",
                                                           CultureInfo.CreateSpecificCulture("en-US"))
                                     : value.ToString());
                    }
                    catch (Exception) { }
                }
            }

            return dict;
        }
    }

    /// <summary>
    /// Marked obsolete with the error flag set, so any reference fails compilation; it only
    /// forwards the fields to the base constructor.
    /// </summary>
    [Obsolete("Use IdentityCardPresenter", true)]
    public class AamvaProxy : IdentityCardPresenter {
        public AamvaProxy(Dictionary<string, string> fields) : base(fields) {}
    }
}

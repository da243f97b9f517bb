/*
 * Holds the fields read from one card as plain settable properties with no logic of their own. The
 * class is marked for data contract serialization, so an instance can be written out and read
 * back. Text fields are strings and the three dates are nullable, so a missing value stays null
 * instead of taking a default.
 */
using System;

namespace SELVARIA
{
    /// <summary>
    /// Property names must match the presenter's properties for SmartCopy to fill them; a renamed
    /// member is left null.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class AamvaCard
    {
        /// <summary>
        /// Under a DataContract, only members marked DataMember are serialized, so a new property
        /// without the attribute is silently left out. No Name is given, so the property name is
        /// also the serialized name, and renaming a property breaks data already stored under the
        /// old name.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Address1 { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Address2 { get; set; }

        /// <summary>
        /// Nullable, so an absent date is null instead of DateTime.MinValue; callers must check
        /// HasValue before using it.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime? Birthdate { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string City { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ClassificationCode { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Country { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string EndorsementsCode { get; set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime? ExpirationDate { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string EyeColor { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string FirstName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string FullName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Gender { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string HairColor { get; set; }

        /// <summary>
        /// Kept as text, so no unit or range is enforced here.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Height { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string IIN { get; set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime? IssueDate { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string IssuedBy { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string JurisdictionCode { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string LastName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string LicenseNumber { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string MiddleName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string NamePrefix { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string NameSuffix { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string PostalCode { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Race { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string RestrictionCode { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Specification { get; set; }

        /// <summary>
        /// The kilogram and pound weights are separate strings, and nothing in this class keeps
        /// them consistent with each other.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string WeightKG { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string WeightLBS { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ParserId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string CountryCode { get; set; }

        /// <summary>
        /// A plain string rather than an enum, so any value is accepted and stored as given.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string DocumentType { get; set; }
    }
}

/*
 * Read-only identity fields for a parsed result, each serialized via DataMember and most also
 * tagged Address, Name or Document to group them. The dates are nullable, so an absent date can be
 * null rather than a default value.
 */
using System;
using System.Runtime.Serialization;

namespace SELVARIA
{
    public interface IAbstractIdentity
    {
        [DataMember]
        [Address]
        string Address1 { get; }

        [Address]
        [DataMember]
        string Address2 { get; }

        [DataMember]
        [Address]
        string City { get; }

        [Address]
        [DataMember]
        string Country { get; }

        [DataMember]
        [Address]
        string JurisdictionCode { get; }

        [DataMember]
        [Address]
        string PostalCode { get; }

        [DataMember]
        [Document]
        DateTime? ExpirationDate { get; }

        /// <summary>
        /// Birthdate and Gender carry DataMember but, unlike every other member here, no grouping
        /// attribute.
        /// </summary>
        [DataMember]
        DateTime? Birthdate { get; }

        [DataMember]
        string Gender { get; }

        [DataMember]
        [Document]
        DateTime? IssueDate { get; }

        [DataMember]
        [Name]
        string FirstName { get; }

        [DataMember]
        [Name]
        string FullName { get; }

        [DataMember]
        [Name]
        string LastName { get; }

        [DataMember]
        [Name]
        string MiddleName { get; }

        [DataMember]
        [Name]
        string NamePrefix { get; }

        [DataMember]
        [Name]
        string NameSuffix { get; }

        [Document]
        [DataMember]
        string LicenseNumber { get; }
    }
}

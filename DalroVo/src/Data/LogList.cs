/*
 * Plain data rows for scan records, with DisplayName attributes that give column captions to code
 * reading component metadata. ExtraLogRow inherits every base field and adds one grouping field.
 */
using System;
using System.ComponentModel;

namespace SELVARIA.DalroVo.Data
{
    public class LogRow
    {
        [DisplayName("Number")]
        public string Number { get; set; }

        [DisplayName("Scan Time")]
        public DateTime Time { get; set; }

        [DisplayName("Full Name")]
        public string FullName { get; set; }

        [DisplayName("Birthdate")]
        public DateTime? Birthdate { get; set; }

        /// <summary>
        /// Age is stored apart from Birthdate, and nothing here derives one from the other, so they
        /// can disagree or be null independently.
        /// </summary>
        [DisplayName("Age")]
        public int? Age { get; set; }

        [DisplayName("Expiration Date")]
        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// The caption "State" differs from the property name that binding code uses.
        /// </summary>
        [DisplayName("State")]
        public string JurisdictionCode { get; set; }

        [DisplayName("Postal Code")]
        public string PostalCode { get; set; }

        [DisplayName("City")]
        public string City { get; set; }

        [DisplayName("Address")]
        public string Address { get; set; }

        [DisplayName("Gender")]
        public string Gender { get; set; }

        [DisplayName("Comments")]
        public string Comments { get; set; }
    }

    public class ExtraLogRow : LogRow
    {
        /// <summary>
        /// The caption is "Group", but code binds to Category.
        /// </summary>
        [DisplayName("Group")]
        public string Category { get; set; }
    }
}

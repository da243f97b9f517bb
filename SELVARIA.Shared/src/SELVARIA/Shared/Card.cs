/*
 * Holds one card holder's record (document number and issuer, personal and contact data, images
 * and last-visit details) as a data contract for serialization. The first, last and middle names
 * and the full name fill each other in lazily: an empty part is cut from FullName on spaces, and
 * an empty FullName is built from the parts in the order last, first, middle. Construction stamps
 * Created and LastAccess and marks the card active. Copy moves values property by property onto an
 * existing card, Clone gives a shallow copy, and CompareUID treats Number plus JurisdictionCode as
 * the identity.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Runtime.Serialization;

namespace SELVARIA.Shared {
    [DataContract]
    public class Card : ICloneable {

        /// <summary>
        /// Backing fields for the name properties; once a getter derives a value it is cached here.
        /// </summary>
        private string _lastName;
        private string _firstName;
        private string _fullName;
        private string _middleName;

        [DataMember]
        public string Number { get; set; }
        
        [DataMember]
        public string IIN { get; set; }
        
        [DataMember]
        public DateTime? ExpirationDate { get; set; }
        
        /// <summary>
        /// Has no DataMember, so it is left out when the card is serialized.
        /// </summary>
        public bool Changed { get; set; }

        [DataMember]
        public string GroupName { get; set; }

        [DataMember]
        public string Phone { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string LastName {
            get {
                // FullName never returns null, so Split always yields at least one element. For
                // "Smith John Paul" this stores "Smith"; for an empty FullName it stores "", which
                // is derived again on the next read.
                if (string.IsNullOrEmpty(_lastName)) {
                    string[] nameParts = FullName.Split(' ');
                    if (nameParts.Length > 0) {
                        _lastName = nameParts[0];
                    }
                }

                return _lastName;
            }
            set {
                _lastName = value;
            }
        }

        [DataMember]
        public string FirstName {
            get {
                if (string.IsNullOrEmpty(_firstName)) {
                    string[] nameParts = FullName.Split(' ');
                    // A one-word FullName such as "Smith" leaves FirstName null.
                    if (nameParts.Length > 1) {
                        _firstName = nameParts[1];
                    }
                }

                return _firstName;
            }
            set {
                _firstName = value;
            }
        }

        [DataMember]
        public string IssuedBy { get; set; }

        [DataMember]
        public string FullName {
            get {
                if (string.IsNullOrEmpty(_fullName)) {
                    // Reads the fields, not the properties, so no getter recursion happens. With
                    // last "Smith", first "John" and middle null, this gives "Smith John". The
                    // result is cached, so later changes to the parts do not reach FullName until
                    // it is set to null or empty.
                    _fullName = string.Format("{1} {0} {2}", _firstName, _lastName, _middleName).Trim();
                }

                return _fullName;
            }
            set {
                _fullName = value;
            }
        }

        [DataMember]

        public DateTime? Birthdate { get; set; }

        [DataMember]
        public string Gender { get; set; }

        [DataMember]
        public byte[] Image { get; set; }

        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public string JurisdictionCode { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        public string PostalCode { get; set; }

        [DataMember]
        public string MiddleName {
            get {
                if (string.IsNullOrEmpty(_middleName)) {
                    string[] nameParts = FullName.Split(' ');
                    if (nameParts.Length > 2) {
                        // Takes every token from the third on, so "Smith John Paul Jr" gives "Paul
                        // Jr".
                        _middleName = string.Join(" ", nameParts.Skip(2).ToArray());
                    }
                }

                return _middleName;
            }
            set {
                _middleName = value;
            }
        }

        [DataMember]
        public string Comments { get; set; }
        [DataMember]
        public string Company { get; set; }
        [DataMember]
        public string LastVisitGoal { get; set; }
        [DataMember]
        public byte[] LastImage { get; set; }
        [DataMember]
        public byte[] LastImage2 { get; set; }
        [DataMember]
        public string LastVisitComments { get; set; }

        public static bool CompareUID(Card card1, Card card2) {
            // Returns false if either card is null, including when both are null.
            if(card1 == null || card2 == null) { return false; }
            
            return card1.Number == card2.Number
                && card1.JurisdictionCode == card2.JurisdictionCode;
        }

        /// <summary>
        /// Reading the name getters on s can derive and cache values on s before they are assigned
        /// to d. Byte arrays and the Properties dictionary are assigned by reference, so both cards
        /// share them.
        /// </summary>
        public static void Copy(Card s, Card d) {
            d.Active = s.Active;
            d.Address = s.Address;
            d.Birthdate = s.Birthdate;
            d.GroupName = s.GroupName;
            d.Changed = s.Changed;
            d.City = s.City;
            d.Comments = s.Comments;
            d.Company = s.Company;
            d.Created = s.Created;
            d.ExpirationDate = s.ExpirationDate;
            d.FirstName = s.FirstName;
            d.FullName = s.FullName;
            d.Gender = s.Gender;
            d.IIN = s.IIN;
            d.Image = s.Image;
            d.IssuedBy = s.IssuedBy;
            d.JurisdictionCode = s.JurisdictionCode;
            d.LastAccess = s.LastAccess;
            d.LastName = s.LastName;
            d.MiddleName = s.MiddleName;
            d.Number = s.Number;
            d.PostalCode = s.PostalCode;
            d.Phone = s.Phone;
            d.Email = s.Email;
            d.LastVisitGoal = s.LastVisitGoal;
            d.LastImage = s.LastImage;
            d.LastVisitComments = s.LastVisitComments;
            d.MembershipExpirationDate = s.MembershipExpirationDate;
            d.LastImage2 = s.LastImage2;
            d.LastFingerprintImage = s.LastFingerprintImage;
            d.LastFingerprintVerified = s.LastFingerprintVerified;
            d.Height = s.Height;
            d.Weight = s.Weight;
            d.EyeColor = s.EyeColor;
            d.HairColor = s.HairColor;
            d.SignatureImage = s.SignatureImage;
            d.LastSignatureImage = s.LastSignatureImage;
            d.Properties = s.Properties;
        }

        public virtual object Clone() {
            // Shallow copy: the clone shares the image arrays and the Properties dictionary with
            // this card.
            return MemberwiseClone();
        }

        public Card() {
            Reset();
        }

        public static Card NewCard() {
            // The constructor has already stamped both times, and these two separate DateTime.Now
            // reads replace them.
            return new Card { Created = DateTime.Now, LastAccess = DateTime.Now };
        }

        private void Reset() {
            Created = DateTime.Now;
            LastAccess = Created;
            Active = true;
        }

        public override string ToString() {
            // FullName is never null, so Number is used only when no name can be composed.
            if (!string.IsNullOrEmpty(FullName)) {
                return FullName;
            }
            else {
                return Number;
            }
        }

        [DataMember]
        public virtual bool Active { get; set; }

        [DataMember]
        public virtual DateTime LastAccess { get; set; }

        [DataMember]
        public virtual DateTime Created { get; set; }

        public bool IsExpired() {
            // With a null ExpirationDate the lifted comparison is false, so a card with no date
            // never counts as expired.
            return ExpirationDate < DateTime.Now;
        }
        
        /// <summary>
        /// Same rule: a null MembershipExpirationDate means the membership is not expired.
        /// </summary>
        public bool IsMembershipExpired() {
            return MembershipExpirationDate < DateTime.Now;
        }

        /// <summary>
        /// Not a DataMember; this value, the fingerprint fields and Properties are not serialized
        /// with the card.
        /// </summary>
        public DateTime? MembershipExpirationDate {
            get;
            set;
        }

        public byte[] LastFingerprintImage { get; set; }
        public bool? LastFingerprintVerified { get; set; }

        [DataMember]
        public string Height { get; set; }

        [DataMember]
        public string Weight { get; set; }

        [DataMember]
        public string EyeColor { get; set; }

        [DataMember]
        public string HairColor { get; set; }

        [DataMember]
        public byte[] SignatureImage { get; set; }
        [DataMember]
        public byte[] LastSignatureImage { get; set; }

        public System.Collections.Generic.Dictionary<string, object> Properties { get; set; }
    }
}

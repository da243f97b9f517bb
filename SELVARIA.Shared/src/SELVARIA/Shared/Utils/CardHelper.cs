/*
 * Masks card numbers by replacing them with a '#'-prefixed MD5 hash, and treats any number
 * starting with '#' as masked.
 */
using System;
using SELVARIA.Shared.Cryptography;

namespace SELVARIA.Shared.Utils
{
    public static class CardHelper
    {
        private const String EncryptStart = "#";

        /// <summary>
        /// Overwrites the card's Number in place. It does not check IsIdEncrypted first, so calling
        /// it twice hashes the hash.
        /// </summary>
        internal static void EncryptNumber(this Card card)
        {
            if (card == null) { return; }

            card.Number = EncryptNumber(card.Number);
        }

        public static String EncryptNumber(String cardNumber)
        {
            if (cardNumber == null) { return null; }

            return EncryptStart + HashAlgorithms.GetMd5Hash(cardNumber);
        }

        public static Boolean IsIdEncrypted(this Card card)
        {
            if (card == null) { return false; }

            return IsIdEncrypted(card.Number);
        }

        public static Boolean IsIdEncrypted(String cardNumber)
        {
            if (cardNumber == null) { return false; }

            return cardNumber.StartsWith(EncryptStart);
        }

        public static String GetDisplayNumber(this Card card)
        {
            if (card == null) { return null; }

            return ToDisplayNumber(card.Number);
        }

        /// <summary>
        /// Null and unmasked numbers come back unchanged; every masked number shows as the same ten
        /// asterisks.
        /// </summary>
        public static String ToDisplayNumber(String cardNumber)
        {
            if (!IsIdEncrypted(cardNumber)) { return cardNumber; }

            return "**********";
        }
    }
}

/*
 * Read-only fields for a card-based identity: a sponsor flag, holder details, benefit flags, card
 * dates and service data. Every member is tagged with a CAC attribute holding a list of integers,
 * and all of them give 1, 2, 3 except PayGrade, whose list leaves out 1. All values except
 * IsSponsor are plain strings, so dates such as DateOfBirth or CardIssueDate stay as text rather
 * than DateTime?. The interface is internal, so only this assembly can see it.
 */
using System.Security;

namespace SELVARIA
{
    internal interface ICommonAccessCard
    {
        [CAC(new int[] { 1, 2, 3 })]
        bool IsSponsor { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string Name { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string Cardholder { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string FamilySequenceNumber { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string Height { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string Weight { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string HairColor { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string EyeColor { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string DateOfBirth { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string DirectCareFlag { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string CHAMPUSFlag { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string CommissaryFlag { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string MWRFlag { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string ExchangeFlag { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string CHAMPUSEffectiveDate { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string CHAMPUSExpiration { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string FormNumber { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string CardIssueDate { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string CardExpirationDate { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string SecurityCode { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string ServiceCode { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string Status { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string BranchofService { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string Rank { get; }

        /// <summary>
        /// The only member whose CAC list leaves out 1.
        /// </summary>
        [CAC(new int[] { 2, 3 })]
        string PayGrade { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string GenevaConventionsCode { get; }

        [CAC(new int[] { 1, 2, 3 })]
        string BloodType { get; }
    }
}

/*
 * Outcome of a parse: the presenter over the parsed fields, the names that parsed and that failed,
 * and the settable Specification and ParserId. The implicit conversion lets a result stand where
 * an IdentityCardPresenter is expected.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace SELVARIA
{
	public class ParserResult
	{
		public ParserResult(IdentityCardPresenter card, string[] parsed, string[] failed)
		{
			Contract.Requires(parsed != null && card != null && parsed.Length > 0);
			Contract.Ensures(IdentityCardPresenter != null && ParcedFields != null && ParcedFields.Length > 0);
			IdentityCardPresenter = card;
			ParcedFields = parsed;
			// failed is not checked by the contract and may be null.
			FailedFields = failed;
		}

		/// <summary>
		/// A null result makes this conversion throw NullReferenceException.
		/// </summary>
		public static implicit operator IdentityCardPresenter(ParserResult result)
		{
			return result.IdentityCardPresenter;
		}

		public IdentityCardPresenter IdentityCardPresenter { get; private set; }
		public string[] ParcedFields { get; private set; }
		public string[] FailedFields { get; private set; }
		public string Specification { get; set; }

		public Guid ParserId { get; set; }
	}
}

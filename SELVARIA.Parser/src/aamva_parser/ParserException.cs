/*
 * Exception carrying a reason text; the base constructor gets no message, so Message stays the
 * default and the text is only in Reason.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace SELVARIA.aamva_parser
{
	[SuppressMessage("Microsoft.Usage", "CA2237:MarkISerializableTypesWithSerializable")]
	public class ParserException : Exception
	{
		private readonly string _reason;

		public ParserException(string reason)
		{
			_reason = reason;
		}

		public string Reason
		{
			get
			{
				return _reason;
			}
		}
	}
}

using System;

namespace SELVARIA.MRZ
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
	sealed class MrzParserAttribute : Attribute, IParserAttribute
	{
		private readonly string _version;

		/// <summary>
		/// The positional string is shown as Version.
		/// </summary>
		public MrzParserAttribute(string positionalString)
		{
			_version = positionalString;
		}

		public string Version { get { return _version; } }
		public int Priority { get; set; }
		public string Guid { get; set; }
		public ParserType ParserType { get { return ParserType.MRZ; } }
		public string CountryCode { get; set; }
		public string JC { get; set; }
	}
}

/*
 * Marks a class as a health card parser, carrying a version string, a settable Priority and Guid,
 * and a ParserType fixed to HealthCard.
 */
using System;

namespace SELVARIA.HealthCard
{
	[AttributeUsage( AttributeTargets.Class,
	                AllowMultiple=false,Inherited=false )]
	sealed class HealthCardParserAttribute: Attribute, IParserAttribute
	{
		public HealthCardParserAttribute( string positionalString ) {
			this._version = positionalString;
		}
		
		readonly string _version;

		public string Version {
			get {return this._version;}
		}

		public int Priority {get;set;}
		
		public string Guid {get;set;}
		
		public ParserType ParserType{get {return ParserType.HealthCard;}}
		
		/// <summary>
		/// Nothing in this class assigns CountryCode or JC, so both stay null.
		/// </summary>
		public string CountryCode{get;private set;}
		
		public string JC{get;private set;}		
	}
}

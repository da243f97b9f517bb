/*
 * Plain data holder for one history entry, with settable properties and no logic.
 */
using System;
using System.Security.Cryptography;

namespace SELVARIA.DalroVo
{
	public class HistoryRow
	{
		public string Id { get; set; }
		public DateTime Time { get; set; }
		public string AgeStatus { get; set; }
		public string Info { get; set; }
		public string DLID { get; set; }
		public string FullName { get; set; }
	}
}

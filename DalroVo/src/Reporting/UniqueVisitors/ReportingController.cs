/*
 * Holds a date range and report counters, keeps the range in application settings, and builds
 * report rows from the logging service filtered to that range.
 */
using Microsoft.Practices.CompositeUI;
using System.Collections.Generic;
using System;
using System.Linq;
using SELVARIA.UICommands;
using System.Windows.Forms;
using SELVARIA.DalroVo.Data;
using SELVARIA.DalroVo.Groups;
using SELVARIA.MainWorkItemBase;


namespace SELVARIA.DalroVo.Reporting.UniqueVisitors
{
	public class ReportingController : Controller
	{
		[ServiceDependency(Required = true)]
		public ILoggingService Log { get; set; }
		[ServiceDependency]
		public IGroupRepository GroupRepository { get; set; }

		private static Func<ExtraLogRow, string> dr;

		public DateTime DateFrom { get; set; }
		public DateTime DateTo { get; set; }

		public ReportingController()
		{
			DateFrom = DateTime.Today;
			// DateTo is the next midnight, so the default range covers exactly today.
			DateTo = DateFrom.AddDays(1);
		}

		private Settings cfg = Settings.Default;

		public void LoadState()
		{
			// A negative FilterState keeps the default range; SaveState sets it to 0 so that later
			// loads restore the saved dates.
			if (cfg.FilterState >= 0)
			{
				DateFrom = cfg.FilterDateFrom;
				DateTo = cfg.FilterDateTo;
			}
		}

		public void SaveState()
		{
			cfg.FilterDateFrom = DateFrom;
			cfg.FilterDateTo = DateTo;
			cfg.FilterState = 0;
			cfg.Save();
		}

		public IEnumerable<ExtraLogRow> Data
		{
			get
			{
				// Groups and log rows are read again on every access, and rows fall in the
				// half-open range from DateFrom up to but not including DateTo.
				var groups = GroupRepository.Load();
				return Log.All()
					.Where(row => row.Time >= DateFrom && row.Time < DateTo)
					.ToExtraRows(groups)
					.OrderBy(x => x.FullName)
					.ToArray();
			}
		}

		//Report Data
		public int ReportTotal { get; set; }

		public int FemaleCount { get; set; }

		public int MaleCount { get; set; }

		public int CustomerUnder21 { get; set; }
		public int Customers21_40 { get; set; }
		public int CustomersOver40 { get; set; }
	}
}

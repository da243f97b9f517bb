/*
 * Seeds the visitor log with cards and a group, then opens report windows from the Reports menu
 * and reads their grids and totals line. The unique visitors list filters by a from/to range,
 * keeps that range in settings and shows group names. The daily report shows only today's
 * visitors, whatever range is saved. The AsDataTable extension and the ReportingController's data
 * are also checked on their own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SELVARIA.DalroVo.Data;
using SELVARIA.DalroVo.Groups;
using SELVARIA.DalroVo.Reporting.UniqueVisitors;
using SELVARIA.Shared;
using Xunit;
using Program = SELVARIA.Tests.Application.Program;

namespace SELVARIA.Tests.Reports
{
    public class ReportTests
    {
        /// <summary>
        /// Birthdate is the visit date minus age years, so the visitor is exactly that age on that
        /// day. Every visitor is from TX.
        /// </summary>
        static Card Visitor(string number, string name, string gender, int age, DateTime time)
        {
            return new Card { Number = number, FullName = name, Gender = gender, JurisdictionCode = "TX", Birthdate = time.Date.AddYears(-age), LastAccess = time };
        }

        static readonly DateTime Today = DateTime.Today;

        /// <summary>
        /// Two visitors come today, at 9:00 and 10:00, and one came three days ago. Only N2 is in
        /// the VIP group, matched by its number in the member's DLID.
        /// </summary>
        static Program WithVisitors()
        {
            var program = Program.Start(null,
                Visitor("N1", "ZED ONE", "Male", 19, Today.AddHours(9)),
                Visitor("N2", "AMY TWO", "Female", 30, Today.AddHours(10)),
                Visitor("N3", "BOB OLD", "Male", 50, Today.AddDays(-3)));
            var vip = new Group { Name = "VIP" };
            vip.Members.Add(new Member { DLID = "N2" });
            program.Services.Get<IGroupRepository>().Save(new IGroup[] { vip });
            return program;
        }

        static ReportForm Open(Program program, params string[] menu)
        {
            program.Menu(menu).PerformClick();
            // The report opened by the click is taken as the last ReportForm among the open forms.
            return System.Windows.Forms.Application.OpenForms.OfType<ReportForm>().Last();
        }

        static DataGridView Grid(Form form)
        {
            return (DataGridView)form.Controls.Find("gridRows", true).Single();
        }

        static string Totals(Form form)
        {
            return form.Controls.Find("labelTotals", true).Single().Text;
        }

        static string[] Column(Form form, string name)
        {
            // A cell whose value is not a string reads as null.
            return Grid(form).Rows.Cast<DataGridViewRow>().Select(r => r.Cells[name].Value as string).ToArray();
        }

        [Fact]
        public void UniqueVisitors_ListTheChosenRangeWithGroupsAndTotals_AndKeepTheRange()
        {
            using (var program = WithVisitors())
            {
                var report = Open(program, "Reports", "Unique visitors list");
                var from = (DateTimePicker)report.Controls.Find("pickerFrom", true).Single();
                var to = (DateTimePicker)report.Controls.Find("pickerTo", true).Single();
                // The default range holds only today, and rows are sorted by full name.
                Assert.Equal(new[] { "AMY TWO", "ZED ONE" }, Column(report, "FullName"));

                from.Value = Today.AddDays(-7);
                Assert.Equal(new[] { "AMY TWO", "BOB OLD", "ZED ONE" }, Column(report, "FullName"));
                Assert.Equal(new[] { "VIP", null, null }, Column(report, "Category"));
                Assert.Equal("Group", Grid(report).Columns["Category"].HeaderText);
                Assert.Equal("Full Name", Grid(report).Columns["FullName"].HeaderText);
                Assert.Equal("State", Grid(report).Columns["JurisdictionCode"].HeaderText);
                // Totals count genders and three age bands: 19 falls under 21, 30 in 21-40 and 50
                // over 40.
                Assert.Equal("Total: 3   Female: 1   Male: 2   Under 21: 1   21-40: 1   Over 40: 1", Totals(report));

                // An end of today's midnight leaves out the 9:00 and 10:00 visits, so the end
                // bound is not stretched to the end of that day.
                to.Value = Today;
                Assert.Equal(new[] { "BOB OLD" }, Column(report, "FullName"));
                report.Close();

                // After settings are reloaded and the report is reopened, the from date and the
                // filtered rows come back, so the range was saved.
                SELVARIA.MainWorkItemBase.Settings.Default.Reload();
                report = Open(program, "Reports", "Unique visitors list");
                Assert.Equal(Today.AddDays(-7), ((DateTimePicker)report.Controls.Find("pickerFrom", true).Single()).Value.Date);
                Assert.Equal(new[] { "BOB OLD" }, Column(report, "FullName"));
            }
        }

        [Fact]
        public void DailyReport_ShowsTodaysVisitors()
        {
            using (var program = WithVisitors())
            {
                // The saved filter is set to a week-long range, yet the daily report still lists
                // only today and has no from picker.
                SELVARIA.MainWorkItemBase.Settings.Default.FilterState = 0;
                SELVARIA.MainWorkItemBase.Settings.Default.FilterDateFrom = Today.AddDays(-7);
                var report = Open(program, "Reports", "Daily report");
                Assert.Equal(new[] { "AMY TWO", "ZED ONE" }, Column(report, "FullName"));
                Assert.Empty(report.Controls.Find("pickerFrom", true));
                Assert.Equal("Total: 2   Female: 1   Male: 1   Under 21: 1   21-40: 1   Over 40: 0", Totals(report));
            }
        }

        class Row
        {
            public string Name { get; set; }
            public int? Count { get; set; }
        }

        [Fact]
        public void AsDataTable_ColumnsNullablesAndNulls()
        {
            // The second row leaves both properties unset.
            var table = new[] { new Row { Name = "A", Count = 1 }, new Row() }.AsDataTable();
            Assert.Equal(new[] { "Name", "Count" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // A nullable int column is typed as int, and a null value is stored as DBNull.
            Assert.Equal(typeof(int), table.Columns["Count"].DataType);
            Assert.Equal(1, table.Rows[0]["Count"]);
            Assert.Equal(DBNull.Value, table.Rows[1]["Name"]);
            // An empty sequence gives no columns, and a null one gives an empty table rather than
            // an exception.
            Assert.Equal(0, new Row[0].AsDataTable().Columns.Count);
            Assert.Equal(0, ((IEnumerable<Row>)null).AsDataTable().Rows.Count);
        }

        [Fact]
        public void Controller_RangeIsHalfOpen_RowsByName()
        {
            using (var program = Program.Start(null,
                Visitor("N1", "CAT", "Female", 30, Today),
                Visitor("N2", "ANN", "Female", 30, Today.AddDays(1).AddTicks(-1)),
                Visitor("N3", "BEN", "Male", 30, Today.AddDays(1))))
            {
                // The controller is built by the program's container, which supplies the same
                // logging service.
                var controller = program.Items.AddNew<ReportingController>();
                Assert.Same(program.Services.Get<ILoggingService>(), controller.Log);
                // The default range is today and is half-open: midnight and the last tick of today
                // are in, the next midnight is out. Rows come ordered by name.
                Assert.Equal(new[] { "ANN", "CAT" }, controller.Data.Select(r => r.FullName));
            }
        }
    }
}

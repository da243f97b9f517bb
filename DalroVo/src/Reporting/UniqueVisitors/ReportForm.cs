/*
 * Shows a report controller's Data in a grid and writes the totals back into the controller each
 * time the rows are shown. The rows load on Load and, when a range is chosen, reload whenever
 * either picker changes; DateFrom and DateTo take the picked day with its time cleared. Column
 * captions come from ExtraLogRow's display names, for columns whose names match its properties.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using SELVARIA.DalroVo.Data;
using SELVARIA.DalroVo.Groups;

namespace SELVARIA.DalroVo.Reporting.UniqueVisitors
{
    /// <summary>
    /// A report's window: the controller's rows in a grid, captioned by their display names, and
    /// the totals of the rows shown; with a range to choose, From and To reload the rows and the
    /// range is saved on close.
    /// </summary>
    public class ReportForm : BaseForm
    {
        private readonly ReportingController _controller;
        private readonly DataGridView _grid = new DataGridView { Name = "gridRows", Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
        private readonly Label _totals = new Label { Name = "labelTotals", Dock = DockStyle.Bottom, Height = 40 };

        public ReportForm(ReportingController controller, bool chooseRange)
        {
            _controller = controller;
            Text = chooseRange ? "Unique visitors list" : "Daily report";
            ClientSize = new System.Drawing.Size(900, 500);
            Controls.AddRange(new Control[] { _grid, _totals });
            if (chooseRange)
            {
                // The pickers start from the controller's current range, so any saved range has to
                // be loaded before this constructor runs.
                var from = new DateTimePicker { Name = "pickerFrom", Value = controller.DateFrom, Format = DateTimePickerFormat.Short, Left = 8, Top = 6 };
                var to = new DateTimePicker { Name = "pickerTo", Value = controller.DateTo, Format = DateTimePickerFormat.Short, Left = 220, Top = 6 };
                from.ValueChanged += (sender, e) => { _controller.DateFrom = from.Value.Date; ShowRows(); };
                to.ValueChanged += (sender, e) => { _controller.DateTo = to.Value.Date; ShowRows(); };
                var range = new Panel { Dock = DockStyle.Top, Height = 34 };
                range.Controls.AddRange(new Control[] { from, to });
                Controls.Add(range);
                // Only a report with pickers saves its state; the daily report saves nothing.
                FormClosed += (sender, e) => _controller.SaveState();
            }
            Load += (sender, e) => ShowRows();
        }

        private void ShowRows()
        {
            // The rows are read into an array once, so the grid and all six counts use the same
            // set.
            var rows = _controller.Data.ToArray();
            _grid.DataSource = rows.AsDataTable();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(ExtraLogRow)))
                if (_grid.Columns.Contains(property.Name))
                    _grid.Columns[property.Name].HeaderText = property.DisplayName;

            _controller.ReportTotal = rows.Length;
            // Gender is compared as exact text, so a row with any other or no gender counts only
            // in Total.
            _controller.FemaleCount = rows.Count(r => r.Gender == "Female");
            _controller.MaleCount = rows.Count(r => r.Gender == "Male");
            // A row with no age falls in none of the three age counts, because comparisons with a
            // null int? are false. For example, ages 20, 21, 40, 41 and one missing give counts of
            // 1, 2 and 1.
            _controller.CustomerUnder21 = rows.Count(r => r.Age < 21);
            _controller.Customers21_40 = rows.Count(r => r.Age >= 21 && r.Age <= 40);
            _controller.CustomersOver40 = rows.Count(r => r.Age > 40);
            _totals.Text = string.Format("Total: {0}   Female: {1}   Male: {2}   Under 21: {3}   21-40: {4}   Over 40: {5}",
                _controller.ReportTotal, _controller.FemaleCount, _controller.MaleCount,
                _controller.CustomerUnder21, _controller.Customers21_40, _controller.CustomersOver40);
        }
    }
}

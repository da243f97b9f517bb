/*
 * Shows one scan at a time and returns to the Ready state either on demand or after DelayReady
 * seconds, through a timer that each new card restarts. Card holds the card on screen.
 * SaveComments writes the comment box onto it and re-adds it to the visitor log, and Tag publishes
 * its holder as a new member. The form also listens to the shared Log, appending each record to
 * the debug list from any thread, and stops listening when it closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Utility;
using SELVARIA.DalroVo.Data;
using SELVARIA.DalroVo.Groups;
using SELVARIA.MainWorkItemBase;
using SELVARIA.Shared;
using SELVARIA.Shared.Utils;

namespace SELVARIA.DalroVo
{
    /// <summary>
    /// The main window: the last card holder or Ready, the visitor's comments, the Tag button and a
    /// debug panel with the raw text of the last scan and the log's records.
    /// </summary>
    public class MainForm : Form, ILogListener
    {
        private readonly Settings cfg = Settings.Default;
        private readonly Label _holder = new Label { Name = "labelHolder", Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericSansSerif, 11f), Padding = new Padding(8) };
        private readonly TextBox _comments = new TextBox { Name = "textBoxComments", Dock = DockStyle.Fill, Multiline = true };
        private readonly Button _saveComments = new Button { Name = "buttonSaveComments", Text = "Save", Dock = DockStyle.Right };
        private readonly Button _tag = new Button { Name = "buttonTag", Text = "Tag", Dock = DockStyle.Right, Enabled = false };
        private readonly Panel _debug = new Panel { Name = "panelDebug", Dock = DockStyle.Bottom, Height = 160 };
        private readonly TextBox _raw = new TextBox { Name = "textBoxRaw", Dock = DockStyle.Top, Height = 60, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };
        private readonly ListBox _records = new ListBox { Name = "listBoxLog", Dock = DockStyle.Fill };
        /// <summary>
        /// This is a Windows Forms timer, so Tick runs on the UI thread and ShowReady can touch the
        /// controls directly.
        /// </summary>
        private readonly Timer _readyTimer = new Timer();

        public MainForm()
        {
            Text = "DalroVo";
            ClientSize = new Size(640, 480);
            var commentsPanel = new Panel { Dock = DockStyle.Bottom, Height = 70 };
            commentsPanel.Controls.AddRange(new Control[] { _comments, _saveComments, _tag });
            _debug.Controls.AddRange(new Control[] { _records, _raw });
            // The debug panel is always built and only hidden, so ShowCard and Write keep filling
            // it either way.
            _debug.Visible = !cfg.HideDebug;
            Controls.AddRange(new Control[] { _holder, commentsPanel, _debug });
            _saveComments.Click += (sender, e) => SaveComments();
            // Leaving the box saves only when AutoSaveComments is set; otherwise only the Save
            // button saves.
            _comments.Leave += (sender, e) => { if (cfg.AutoSaveComments) SaveComments(); };
            _tag.Click += (sender, e) => Tag();
            _readyTimer.Tick += (sender, e) => ShowReady();
            // The form registers in the constructor and unregisters on FormClosed, so the shared
            // Log stops calling Write once the window has closed.
            global::SELVARIA.Shared.Log.Instance.AddListener(this);
            FormClosed += (sender, e) => global::SELVARIA.Shared.Log.Instance.RemoveListener(this);
            ShowReady();
        }

        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        /// <summary>The card shown, null while the window shows Ready.</summary>
        public Card Card { get; private set; }

        public void ShowReady()
        {
            _readyTimer.Stop();
            // With Card null, SaveComments does nothing until the next card is shown.
            Card = null;
            _holder.Text = OperationProgressInfo.Ready.Message;
            _comments.Text = string.Empty;
            // Tag stays disabled without a card because Tag reads Card without a null check.
            _tag.Enabled = false;
        }

        public void ShowUnrecognized(string raw)
        {
            // ShowReady stops the timer and clears the card first, so an unrecognised scan stays
            // on screen until the next scan.
            ShowReady();
            _holder.Text = "The card was not recognised.";
            _raw.Text = raw;
        }

        public void ShowCard(Card card, string raw)
        {
            Card = card;
            _holder.Text = Describe(card);
            _comments.Text = card.Comments;
            _raw.Text = raw;
            _tag.Enabled = true;
            // Stopping before starting makes the delay count from this card. With a DelayReady of
            // 5 the interval is 5000 ms, and zero or less leaves the card on screen until the next
            // scan.
            _readyTimer.Stop();
            if (cfg.DelayReady > 0)
            {
                _readyTimer.Interval = cfg.DelayReady * 1000;
                _readyTimer.Start();
            }
        }

        /// <summary>The card holder as the window and the printout show them.</summary>
        public static string Describe(Card card)
        {
            // Age is counted to the current moment, so a birthday still ahead this year takes one
            // off the difference in years.
            var age = card.Birthdate.HasValue ? " (age " + VisitorLog.Age(card.Birthdate.Value, DateTime.Now) + ")" : "";
            var expired = card.IsExpired() ? " EXPIRED" : "";
            // Each \n starts a line. {2:d} and {4:d} use the current culture's short date format,
            // and a missing date prints as empty text.
            return string.Format("{0}\nNumber: {1}\nBirth date: {2:d}{3}\nExpires: {4:d}{5}\n{6}\n{7}, {8} {9}\nGender: {10}\nIssued by: {11}",
                card.FullName, card.GetDisplayNumber(), card.Birthdate, age, card.ExpirationDate, expired,
                card.Address, card.City, card.JurisdictionCode, card.PostalCode, card.Gender, card.IssuedBy);
        }

        private void SaveComments()
        {
            if (Card == null)
                return;
            // The comment goes onto the shown card itself. Add then stores a clone of it, with the
            // time of this save as LastAccess.
            Card.Comments = _comments.Text;
            WorkItem.Services.Get<ILoggingService>().Add(Card);
        }

        private void Tag()
        {
            var member = new Member { DLID = Card.Number, FullName = Card.FullName, Comments = _comments.Text };
            // The Descendants scope lets subscribers in the work item's child work items receive
            // the new member.
            WorkItem.EventTopics["event://TagMember"].Fire(this, new DataEventArgs<IMember>(member), WorkItem, PublicationScope.Descendants);
        }

        public void Write(LogRecord logRecord)
        {
            // Records can arrive on any thread. BeginInvoke posts the call to the UI thread
            // without waiting, and the re-entered Write then adds the line there.
            if (InvokeRequired)
                BeginInvoke((Action)(() => Write(logRecord)));
            else
                _records.Items.Add(logRecord.ToString());
        }
    }
}

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SELVARIA.Forms
{
    /// <summary>
    /// Represents a Windows combo box control for ToolStrip designing that allows the user 
    /// to set a cue on the edit textbox
    /// </summary>
    public class CueToolStripComboBox : ToolStripComboBox
    {
        /// <summary>
        /// Message to set the cue on the combo box.
        /// </summary>
        private static uint CB_SETCUEBANNER = 0x1703;

        /// <summary>
        /// Sends the message to set the cue on the combo box.
        /// </summary>
        /// <param name="hWnd">The handle of the combo box.</param>
        /// <param name="Msg">The message to send.</param>
        /// <param name="wParam">Additional message-specific information.</param>
        /// <param name="lParam">Additional message-specific information.</param>
        /// <returns>The return value is the result of the message processing and depends on the message. </returns>
        [DllImport("user32.dll", SetLastError = false, CharSet = CharSet.Auto)]
        private extern static IntPtr SendMessage(HandleRef hWnd, uint Msg, IntPtr wParam, string lParam);


        /// <summary>
        /// Never null: the CueText setter turns null into an empty string, so Equals in the setter
        /// cannot throw.
        /// </summary>
        private string _cueText = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="CueToolStripComboBox"/> class.
        /// </summary>
        public CueToolStripComboBox()
            : base()
        {
            // The cue can only be sent once the native handle exists. Re-sending on every
            // HandleCreated covers both the first creation and any later re-creation, which starts
            // with a fresh window.
            if (null != Control)
            {
                Control.HandleCreated += OnControlHandleCreated;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CueToolStripComboBox"/> class
        /// with the given name
        /// </summary>
        /// <param name="name">The name of the combo box tool item</param>
        public CueToolStripComboBox(string name)
            : base(name)
        {
            if (null != Control)
            {
                Control.HandleCreated += OnControlHandleCreated;
            }
        }


        /// <summary>
        /// Releases the resources used by the ToolStripControlHost
        /// </summary>
        /// <param name="disposing">True to actualy release the
        /// managed resources, false to ignore this call</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (null != Control)
                {
                    // Unhooked here so the hosted control no longer holds a reference back to this
                    // item after disposal.
                    Control.HandleCreated -= OnControlHandleCreated;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Event raised when the underlaying control handle is created.
        /// </summary>
        /// <param name="sender">The object that raised the event</param>
        /// <param name="e">The arguments associated with the event</param>
        private void OnControlHandleCreated(object sender, EventArgs e)
        {
            UpdateCue();
        }


        /// <summary>
        /// Gets/sets the text to show as a cue / prompt in the combobox edit field.
        /// </summary>
        [DefaultValueAttribute("")]
        [CategoryAttribute("Appearance")]
        [DescriptionAttribute("The text value to be displayed as a cue to the user.")]
        [LocalizableAttribute(true)]
        public string CueText
        {
            get
            {
                return _cueText;
            }
            set
            {
                if (null == value)
                {
                    value = string.Empty;
                }

                // Only a real change reaches the native control and raises CueTextChanged.
                // Assigning the same text twice does nothing the second time, and null after empty
                // also counts as no change.
                if (!_cueText.Equals(value, StringComparison.CurrentCulture))
                {
                    _cueText = value;
                    UpdateCue();
                    OnCueTextChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Event raised when the cue text has changed.
        /// </summary>
        public event EventHandler CueTextChanged;

        /// <summary>
        /// Raises the CueTextChanged event.
        /// </summary>
        /// <param name="e">Event arguments</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected virtual void OnCueTextChanged(EventArgs e)
        {
            // Having no subscribers is allowed, so raising the event is skipped.
            if (CueTextChanged != null)
            {
                CueTextChanged(this, e);
            }
        }

        private void UpdateCue()
        {
            // Before a handle exists the value is only stored, and OnControlHandleCreated applies
            // it later. Testing IsHandleCreated first keeps Control.Handle from forcing early
            // handle creation.
            if ((Control != null) && Control.IsHandleCreated)
            {
                // wParam is unused by this message; the cue string travels in lParam.
                SendMessage(new HandleRef(Control, Control.Handle), CB_SETCUEBANNER, IntPtr.Zero, _cueText);
            }
        }
    }
}

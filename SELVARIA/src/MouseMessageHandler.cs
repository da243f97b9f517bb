/*
 * Watches application-wide window messages for left button presses, releases and mouse moves, and
 * turns them into events. It must be registered as a message filter to see anything. Moves are
 * reported only while the left button is held, and each one gives the offset from the previous
 * move's position, which one field keeps across calls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SELVARIA.Shared;
using Shared;


namespace SELVARIA
{
    public class MouseMessageHandler : IMessageFilter
    {

        #region Native Methods
        private const int WM_LBUTTONDOWN = 0x0201;

        private const int WM_LBUTTONUP = 0x0202;

        private const int WM_MOUSEMOVE = 0x0200;

        private const int MK_LBUTTON = 0x0001;
        #endregion

        public event EventHandler MouseLButtonDown;
        public event EventHandler MouseLButtonUp;
        public event EventHandler<MessageEventArgs<int, int>> MouseMove;


        private void OnMouseLButtonDown()
        {
            if (MouseLButtonDown != null)
                MouseLButtonDown(this, EventArgs.Empty);
        }

        private void OnMouseLButtonUp()
        {
            if (MouseLButtonUp != null)
                MouseLButtonUp(this, EventArgs.Empty);
        }

        #region IMessageFilter members
        /// <summary>
        /// Called for each message before it is dispatched; this filter only observes and never
        /// consumes.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_LBUTTONDOWN:
                    OnMouseLButtonDown();
                    break;

                case WM_LBUTTONUP:
                    OnMouseLButtonUp();
                    break;

                case WM_MOUSEMOVE:
                    OnMouseMove((int)m.WParam, (int)m.LParam);
                    break;
            }

            return false; // Always process messages further
        }

        private void OnMouseMove(int wParam, int lParam)
        {
            // The position is packed into lParam, with x in the low 16 bits and y in the high 16
            // bits.
            int y = lParam >> 16;
            int x = lParam & 0xFFFF;
            bool lbPressed = (wParam & MK_LBUTTON) != 0;

            Point np = new Point(x, y);

            // Example: with a previous point of (100, 50) and a new point of (110, 45) while the
            // button is held, MouseMove receives (10, -5).
            if (lbPressed)
            {
                int newX = np.X - _base.X;
                int newY = np.Y - _base.Y;

                MessageEventArgs<int, int> e = new MessageEventArgs<int, int>(newX, newY);


                EventHandler<MessageEventArgs<int, int>> move = MouseMove;

                if (move != null)
                    move(this, e);
            }

            // The stored point is updated on every move, pressed or not, so the first drag step is
            // measured from the last hover position rather than from where the button went down.
            _base = np;

        }

        

        #endregion

        #region Private fields
        private Point _base;
        #endregion
    }
}

/*
 * Draws a string in a given font and colour at the graphic's position, rotated about its top-left
 * corner. With AutoSize on, each Draw measures the text, stores the rounded size as Width and
 * Height, and draws the text unwrapped at the position. With AutoSize off, the text is laid out
 * inside the stored Width by Height box. The default constructor starts with empty black text and
 * no font; only the constructors that take a font assign one.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Annotations
{
    [Serializable]
    public class TextGraphic : GraphicObject
    {
        protected Font m_Font;

        protected string m_Text;

        protected Color m_Color;

        public TextGraphic()
        {
            m_Text = "";
            m_Color = Color.Black;
        }

        public TextGraphic(Point graphicPosition, string text, Font textFont, Color textColor) : this()
        {
            SetPosition(graphicPosition);
            Font = textFont;
            Text = text;
            Color = textColor;
        }

        public TextGraphic(Point graphicPosition, string text, Font textFont, Color textColor, float rotation) : this(graphicPosition, text, textFont, textColor)
        {
            Rotation = rotation;
        }

        public Font Font
        {
            get
            {
                return m_Font;
            }
            set
            {
                m_Font = value;
            }
        }

        public string Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value;
            }
        }

        public Color Color
        {
            get
            {
                return m_Color;
            }
            set
            {
                m_Color = value;
            }
        }

        public override void Draw(Graphics g)
        {
            GraphicsContainer gContainer = g.BeginContainer();
            Matrix mx = g.Transform;
            if (m_Rotation != 0f)
            {
                mx.RotateAt(m_Rotation, new PointF(X, Y), MatrixOrder.Append);
                g.Transform = mx;
            }
            if (AutoSize)
            {
                SizeF strSize = g.MeasureString(m_Text, m_Font);
                // Rounding the measured size, for example 52.6 by 18.4 to 53 by 18, can leave the
                // stored box slightly smaller than the drawn text.
                Width = checked((int)Math.Round(strSize.Width));
                Height = checked((int)Math.Round(strSize.Height));
                using (SolidBrush textBrush = new SolidBrush(m_Color))
                    g.DrawString(m_Text, m_Font, textBrush, X, Y);
            }
            else
            {
                // Drawing into a rectangle wraps the text at Width and clips whatever falls
                // outside the box.
                RectangleF drawRectangle = new RectangleF(X, Y, Width, Height);
                using (SolidBrush textBrush = new SolidBrush(m_Color))
                    g.DrawString(m_Text, m_Font, textBrush, drawRectangle);
            }
            mx.Dispose();
            g.EndContainer(gContainer);
        }
    }
}

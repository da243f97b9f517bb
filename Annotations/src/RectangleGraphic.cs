/*
 * Draws a rectangle outline over an optional solid fill, using the graphic's position and size and
 * rotating about its top-left corner. The constructors set position, then rotation, then size, and
 * supplying a size turns AutoSize off. The caller's transform is saved in a graphics container and
 * restored when drawing ends, so the rotation does not carry over into later drawing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Annotations
{
    [Serializable]
    public class RectangleGraphic : ShapeGraphic
    {
        public RectangleGraphic()
        {
        }

        public RectangleGraphic(Point graphicPosition) : this()
        {
            SetPosition(graphicPosition);
        }

        public RectangleGraphic(Point graphicPosition, Size graphicSize) : this(graphicPosition)
        {
            SetSize(graphicSize);
            AutoSize = false;
        }

        public RectangleGraphic(Point graphicPosition, float rotation) : this()
        {
            SetPosition(graphicPosition);
            Rotation = rotation;
        }

        public RectangleGraphic(Point graphicPosition, Size graphicSize, float rotation) : this(graphicPosition, rotation)
        {
            SetSize(graphicSize);
            AutoSize = false;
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
            Rectangle drawRectangle = new Rectangle(X, Y, Width, Height);
            if (Fill)
            {
                using (SolidBrush fillBrush = new SolidBrush(FillColor))
                    g.FillRectangle(fillBrush, drawRectangle);
            }
            // The outline is drawn after the fill so the pen's stroke stays on top.
            using (Pen drawPen = new Pen(LineColor, LineWidth))
                g.DrawRectangle(drawPen, drawRectangle);
            mx.Dispose();
            g.EndContainer(gContainer);
        }
    }
}

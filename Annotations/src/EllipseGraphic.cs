/*
 * Draws an ellipse inside the graphic's bounding box, with an optional fill, rotated about the
 * box's top-left corner. The constructors chain so that position is set first, then rotation or
 * size. Passing a size also switches AutoSize off. Draw wraps every transform change in a graphics
 * container, so the caller's Graphics state is restored afterward.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Annotations
{
    [Serializable]
    public class EllipseGraphic : ShapeGraphic
    {
        public EllipseGraphic()
        {
        }

        public EllipseGraphic(Point graphicPosition) : this()
        {
            SetPosition(graphicPosition);
        }

        public EllipseGraphic(Point graphicPosition, Size graphicSize) : this(graphicPosition)
        {
            SetSize(graphicSize);
            AutoSize = false;
        }

        public EllipseGraphic(Point graphicPosition, float rotation) : this()
        {
            SetPosition(graphicPosition);
            Rotation = rotation;
        }

        public EllipseGraphic(Point graphicPosition, Size graphicSize, float rotation) : this(graphicPosition, rotation)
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
                // Rotation is in degrees about (X, Y), the top-left corner, not the centre.
                // g.Transform returns a copy, so the rotated matrix has to be assigned back.
                mx.RotateAt(m_Rotation, new PointF(X, Y), MatrixOrder.Append);
                g.Transform = mx;
            }
            Rectangle drawRectangle = new Rectangle(X, Y, Width, Height);
            if (Fill)
            {
                // The fill is painted before the outline so that the pen stroke stays on top of
                // it.
                using (SolidBrush fillBrush = new SolidBrush(FillColor))
                    g.FillEllipse(fillBrush, drawRectangle);
            }
            using (Pen drawPen = new Pen(LineColor, LineWidth))
                g.DrawEllipse(drawPen, drawRectangle);
            mx.Dispose();
            g.EndContainer(gContainer);
        }
    }
}

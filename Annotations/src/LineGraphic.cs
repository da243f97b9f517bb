/*
 * Represents a straight line as a start point plus a signed offset to the end point, stored in the
 * inherited position and size. Width and Height may be negative: a start of (10,10) and an end of
 * (4,30) store a size of (-6,20). Draw and HitTest both rotate about the start point.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Annotations
{
	[Serializable]
	public class LineGraphic : ShapeGraphic
	{
		public LineGraphic()
		{
		}

		public LineGraphic(Point startPosition) : this()
		{
			SetStartPosition(startPosition);
		}

		public LineGraphic(Point startPosition, Point endPosition) : this(startPosition)
		{
			SetEndPosition(endPosition);
			AutoSize = false;
		}

		public LineGraphic(Point startPosition, Point endPosition, float lineWidth, Color lineColor) : this(startPosition)
		{
			SetEndPosition(endPosition);
			LineWidth = lineWidth;
			LineColor = lineColor;
			AutoSize = false;
		}
		public override bool HitTest(Point pt)
		{
			using (GraphicsPath hitPath = new GraphicsPath())
			using (Matrix mx = new Matrix())
			using (Pen hitPen = new Pen(LineColor, LineWidth))
			{
				// The path is tested against the stroke of a pen as wide as the line, so any point
				// the drawn line would paint counts as a hit.
				hitPath.AddLine(X, Y, checked(X + Width), checked(Y + Height));
				mx.RotateAt(Rotation, new PointF(X, Y), MatrixOrder.Append);
				hitPath.Transform(mx);
				return hitPath.IsOutlineVisible(pt, hitPen);
			}
		}

		public Point GetStartPosition()
		{
			return GetPosition();
		}

		public void SetStartPosition(Point value)
		{
			SetPosition(value);
		}

		public Point GetEndPosition()
		{
			Point p = new Point(m_Position.X, m_Position.Y);
			p.X = checked(p.X + m_Size.Width);
			p.Y = checked(p.Y + m_Size.Height);
			return p;
		}

		/// <summary>
		/// The offset is measured from the current position, so the start must be set before the
		/// end. The constructors chain to the start-only constructor for this reason.
		/// </summary>
		public void SetEndPosition(Point value)
		{
			m_Size.Width = checked(value.X - m_Position.X);
			m_Size.Height = checked(value.Y - m_Position.Y);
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
			using (Pen drawPen = new Pen(LineColor, LineWidth))
				g.DrawLine(drawPen, X, Y, checked(X + Width), checked(Y + Height));
			mx.Dispose();
			g.EndContainer(gContainer);
		}
	}
}

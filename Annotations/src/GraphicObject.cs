using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Annotations
{
    /// <summary>
    /// A graphic drawn over an image (its Container) at a position and size, rotated by Rotation
    /// degrees about its top-left corner. AutoSize is on until a size is given, letting a graphic
    /// size itself from what it draws.
    /// </summary>
    [Serializable]
    public abstract class GraphicObject
    {
        protected Point m_Position;

        protected Size m_Size;

        protected float m_Rotation;

        private bool m_AutoSize = true;

        [NonSerialized]
        private Image m_Container;

        public int X
        {
            get { return m_Position.X; }
            set { m_Position.X = value; }
        }

        public int Y
        {
            get { return m_Position.Y; }
            set { m_Position.Y = value; }
        }

        public int Width
        {
            get { return m_Size.Width; }
            set { m_Size.Width = value; }
        }

        public int Height
        {
            get { return m_Size.Height; }
            set { m_Size.Height = value; }
        }

        public float Rotation
        {
            get { return m_Rotation; }
            set { m_Rotation = value; }
        }

        public bool AutoSize
        {
            get { return m_AutoSize; }
            set { m_AutoSize = value; }
        }

        /// <summary>The image that the graphic annotates.</summary>
        public Image Container
        {
            get { return m_Container; }
            set { m_Container = value; }
        }

        public Point GetPosition()
        {
            return m_Position;
        }

        public void SetPosition(Point value)
        {
            m_Position = value;
        }

        public void SetSize(Size value)
        {
            m_Size = value;
        }

        public abstract void Draw(Graphics g);

        /// <summary>True when the point lies within the bounds, rotated as Draw rotates them.</summary>
        public virtual bool HitTest(Point pt)
        {
            using (var path = new GraphicsPath())
            using (var mx = new Matrix())
            {
                path.AddRectangle(new Rectangle(X, Y, Width, Height));
                mx.RotateAt(Rotation, new PointF(X, Y), MatrixOrder.Append);
                path.Transform(mx);
                return path.IsVisible(pt);
            }
        }
    }

    /// <summary>
    /// A graphic that draws an image.
    /// </summary>
    [Serializable]
    public abstract class ImageGraphic : GraphicObject
    {
        public abstract Image GetImage();
    }
}

/*
 * Draws an image held in memory at the graphic's position, rotated about its top-left corner. The
 * image comes from a constructor or the Image property, and GetImage returns it unchanged. With
 * AutoSize on, every Draw recomputes Width and Height from the image's pixel size and resolution,
 * so the stored size follows the image. A constructor given a size turns AutoSize off and keeps
 * that size.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Annotations
{
    [Serializable]
    public class EmbeddedImageGraphic : ImageGraphic
    {
        protected Image m_Image;

        public EmbeddedImageGraphic()
        {
        }

        public EmbeddedImageGraphic(Point graphicPosition, Image startingImage) : this()
        {
            SetPosition(graphicPosition);
            Image = startingImage;
        }

        public EmbeddedImageGraphic(Point graphicPosition, Size graphicSize, Image startingImage) : this(graphicPosition, startingImage)
        {
            SetSize(graphicSize);
            AutoSize = false;
        }

        public EmbeddedImageGraphic(Point graphicPosition, float rotation, Image startingImage) : this(graphicPosition, startingImage)
        {
            Rotation = rotation;
        }

        public EmbeddedImageGraphic(Point graphicPosition, Size graphicSize, float rotation, Image startingImage) : this(graphicPosition, rotation, startingImage)
        {
            SetSize(graphicSize);
            AutoSize = false;
        }

        public Image Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                m_Image = value;
            }
        }

        public override Image GetImage()
        {
            return Image;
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
            // A null image draws nothing, but the container is still closed below.
            if (m_Image != null)
            {
                if (AutoSize)
                {
                    // Converts the pixel size from the image's DPI to the container's. For
                    // example, a 300-pixel-wide image at 300 DPI on a 96 DPI container becomes 96
                    // wide. The checked cast throws OverflowException if the rounded value does
                    // not fit in an int.
                    double newWidth = m_Image.Width / m_Image.HorizontalResolution * Container.HorizontalResolution;
                    double newHeight = m_Image.Height / m_Image.VerticalResolution * Container.VerticalResolution;
                    Height = checked((int)Math.Round(newHeight));
                    Width = checked((int)Math.Round(newWidth));
                }
                g.DrawImage(m_Image, X, Y, Width, Height);
            }
            mx.Dispose();
            g.EndContainer(gContainer);
        }
    }
}

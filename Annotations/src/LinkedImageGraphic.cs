/*
 * Draws an image loaded from a file path, and only the path is serialized. GetImage loads the
 * bitmap lazily on first use and caches it until ImagePath changes. After deserialization the
 * cache is empty, and the next Draw reloads the file from the path. Draw sizes and rotates the
 * image the same way as the embedded image graphic.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace Annotations
{
	[Serializable]
	public class LinkedImageGraphic : ImageGraphic
	{
		protected string m_ImagePath;

		[NonSerialized]
		protected Image m_Image;

		public LinkedImageGraphic()
		{
		}

		public LinkedImageGraphic(Point graphicPosition, string imagePath) : this()
		{
			SetPosition(graphicPosition);
			ImagePath = imagePath;
		}

		public LinkedImageGraphic(Point graphicPosition, Size graphicSize, string imagePath) : this(graphicPosition, imagePath)
		{
			SetSize(graphicSize);
			AutoSize = false;
		}

		public LinkedImageGraphic(Point graphicPosition, float rotation, string imagePath) : this(graphicPosition, imagePath)
		{
			Rotation = rotation;
		}

		public LinkedImageGraphic(Point graphicPosition, Size graphicSize, float rotation, string imagePath) : this(graphicPosition, rotation, imagePath)
		{
			SetSize(graphicSize);
			AutoSize = false;
		}

		public override Image GetImage()
		{
			try
			{
				if (m_Image == null)
				{
					m_Image = new Bitmap(m_ImagePath);
				}
				return m_Image;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public string ImagePath
		{
			get
			{
				return m_ImagePath;
			}
			set
			{
				// Only a changed path clears the cached bitmap, so setting the same path again
				// does not force a reload; null and an empty path count as the same.
				if ((value ?? "") != (m_ImagePath ?? ""))
				{
					m_ImagePath = value;
					if (m_Image != null)
					{
						// The old bitmap is disposed, so an Image obtained earlier from GetImage
						// must not be used after the path changes.
						m_Image.Dispose();
					}
					m_Image = null;
				}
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
			Image image = GetImage();
			if (image != null)
			{
				if (AutoSize)
				{
					double newWidth = image.Width / image.HorizontalResolution * Container.HorizontalResolution;
					double newHeight = image.Height / image.VerticalResolution * Container.VerticalResolution;
					Height = checked((int)Math.Round(newHeight));
					Width = checked((int)Math.Round(newWidth));
				}
				g.DrawImage(image, X, Y, Width, Height);
			}
			mx.Dispose();
			g.EndContainer(gContainer);
		}
	}
}

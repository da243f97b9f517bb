using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace Annotations
{
	/// <summary>
	/// Keeps only the file path when serialized; the bitmap is excluded and reloaded from the path
	/// on first use after deserialization.
	/// </summary>
	[Serializable]
	public class LinkedImageGraphic : ImageGraphic
	{
		protected string m_ImagePath;

		[NonSerialized]
		protected Image m_Image;

		public LinkedImageGraphic()
		{
		}

		public LinkedImageGraphic(Point graphicPosition, string ImagePath) : this()
		{
			SetPosition(graphicPosition);
			this.ImagePath = ImagePath;
		}

		public LinkedImageGraphic(Point graphicPosition, Size graphicSize, string ImagePath) : this(graphicPosition, ImagePath)
		{
			SetSize(graphicSize);
			AutoSize = false;
		}

		public LinkedImageGraphic(Point graphicPosition, float Rotation, string ImagePath) : this(graphicPosition, ImagePath)
		{
			this.Rotation = Rotation;
		}

		public LinkedImageGraphic(Point graphicPosition, Size graphicSize, float Rotation, string ImagePath) : this(graphicPosition, Rotation, ImagePath)
		{
			SetSize(graphicSize);
			AutoSize = false;
		}

		/// <summary>
		/// Loads the file once and caches it. Any failure to load gives null, so a missing or
		/// unreadable file draws nothing instead of throwing.
		/// </summary>
		public override Image GetImage()
		{
			Image result;
			try
			{
				if (m_Image == null)
				{
					m_Image = new Bitmap(m_ImagePath);
				}
				result = m_Image;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				result = null;
				ProjectData.ClearProjectError();
			}
			return result;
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
				// does not force a reload.
				if (Operators.CompareString(value, m_ImagePath, false) != 0)
				{
					m_ImagePath = value;
					if (m_Image != null)
					{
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
				// The rotation pivots on the top-left corner and is appended to the existing
				// transform; the container restores the transform afterwards.
				mx.RotateAt(m_Rotation, new PointF((float)X, (float)Y), MatrixOrder.Append);
				g.Transform = mx;
			}
			Image initialImage = GetImage();
			if (initialImage != null)
			{
				if (AutoSize)
				{
					// Autosize keeps the image's physical size, e.g. 300 px at 300 dpi shown on a
					// 96 dpi container gives 96 px.
					double newWidth = initialImage.Width / initialImage.HorizontalResolution * Container.HorizontalResolution;
					double newHeight = initialImage.Height / initialImage.VerticalResolution * Container.VerticalResolution;
					Height = checked((int)Math.Round(newHeight));
					Width = checked((int)Math.Round(newWidth));
				}
				g.DrawImage(initialImage, X, Y, Width, Height);
			}
			mx.Dispose();
			g.EndContainer(gContainer);
		}
	}
}

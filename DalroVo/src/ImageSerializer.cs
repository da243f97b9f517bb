using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace SELVARIA.DalroVo
{
	internal static class ImageSerializer
	{
		public static byte[] ToByteArray(this System.Drawing.Image image)
		{
			if (image == null)
			{
				return null;
			}
			using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				try
				{
					// Encoded as JPEG whatever the source format was.
					image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
				}
				catch (System.Runtime.InteropServices.ExternalException)
				{
					// An image that cannot be encoded is not stored as an empty one.
					throw;
				}

				// MemoryStream.ToArray still works after Close.
				ms.Close();
				return ms.ToArray();
			}
		}

		public static System.Drawing.Image ToImage(this byte[] arr)
		{
			// Both null and zero-length input give no image.
			if (arr == null || arr.Length == 0)
			{
				return null;
			}

			// The stream is left open because GDI+ reads from it for the Bitmap's whole lifetime.
			System.IO.MemoryStream ms = new System.IO.MemoryStream(arr);
			return new System.Drawing.Bitmap(ms);
		}
	}
}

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
				// Encoded as JPEG whatever the source format was; an image that cannot be encoded
				// throws rather than being stored as an empty one.
				image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);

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

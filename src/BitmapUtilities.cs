/*
 * Decodes packed pixel rows of 1 or 4 bits per pixel into 32-bit bitmaps by looking each index up
 * in a color table, and merges an AND mask with an XOR image into one picture. GetImageFromBytes
 * picks the decoder by bit depth and returns null for any other depth.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace Win16NewExecutableFormatViewer
{
	class BitmapUtilities
	{
		public static Bitmap GetImageFromBytes(byte[] Data, int width, int height, int bpp, List<Color> ColorTable)
		{
			switch (bpp)
			{
				case 1:
					return GetImageFromBytes1bpp(Data, width, height, ColorTable);
				case 4:
					return GetImageFromBytes4bpp(Data, width, height, ColorTable);
				default:
					return null;
			}
		}

		public static Bitmap GetImageFromBytes1bpp(byte[] Data, int width, int height, List<Color> ColorTable)
		{
			// Rows are stored bottom-up, so decoding fills from the last row upward; each row
			// is padded to a multiple of four bytes.
			Bitmap result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			// A width of 20 pixels gives (20 + 31) / 32 * 4 = 4 bytes per row.
			int stride = (width + 31) / 32 * 4;
			int index = 0;
			int x = 0;
			int y = height - 1;
			var current = Data[index++];
			// Each pixel shifts the mask right, so after a byte's bits are used it reaches 0 and
			// the next byte is loaded.
			int mask = 0xFF;

			while (true)
			{
				result.SetPixel(x++, y, ColorTable[(current & 0x80) >> 7]);
				current <<= 1;
				mask >>= 1;
				if (x >= width)
				{
					y--;
					if (y < 0)
						break;
					x = 0;
					// Each row starts at a stride multiple, which skips pad bytes: the last image
					// row is the first stored row.
					index = (height - 1 - y) * stride;
					current = Data[index++];
					mask = 0xFF;
				}
				else if (mask == 0)
				{
					current = Data[index++];
					mask = 0xFF;
				}
			}
			return result;
		}

		public static Bitmap GetImageFromBytes4bpp(byte[] Data, int width, int height, List<Color> ColorTable)
		{
			Bitmap result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			// At 4 bits per pixel, a width of 20 gives 80 bits, so (80 + 31) / 32 * 4 = 12 bytes.
			int stride = (width * 4 + 31) / 32 * 4;
			int index = 0;
			int x = 0;
			int y = height - 1;
			var current = Data[index++];
			int mask = 0xFF;

			while (true)
			{
				// The high nibble comes first, giving two pixels per byte.
				result.SetPixel(x++, y, ColorTable[(current & 0xF0) >> 4]);
				current <<= 4;
				mask >>= 4;
				if (x >= width)
				{
					y--;
					if (y < 0)
						break;
					x = 0;
					index = (height - 1 - y) * stride;
					current = Data[index++];
					mask = 0xFF;
				}
				else if (mask == 0)
				{
					current = Data[index++];
					mask = 0xFF;
				}
			}
			return result;
		}

		/// <summary>
		/// Where the AND mask pixel has a nonzero red channel, the XOR pixel is XORed with the
		/// given color; other pixels are copied. The mask must be at least as large as the XOR
		/// image.
		/// </summary>
		internal static Bitmap CreateIconFromMasks(Color color, Bitmap AndMaskImage, Bitmap XorMaskImage)
		{
			Bitmap result = new Bitmap(XorMaskImage.Width, XorMaskImage.Height, PixelFormat.Format32bppArgb);
			var xend = XorMaskImage.Width;
			var yend = XorMaskImage.Height;
			int x = 0, y = 0;

			while (true)
			{
				var mask = (AndMaskImage.GetPixel(x, y).R != 0);
				var pixel = XorMaskImage.GetPixel(x, y);
				var iconPixel = mask ? Color.FromArgb(pixel.R ^ color.R, pixel.G ^ color.G, pixel.B ^ color.B) : pixel;
				result.SetPixel(x, y, iconPixel);
				x++;
				if (x >= xend)
				{
					y++;
					if (y >= yend)
						break;
					x = 0;
				}

			}
			return result;
		}
	}
}

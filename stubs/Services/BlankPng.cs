// Stand-in support for the service stand-ins: writes a plain white PNG used as a placeholder picture.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace StandIn.Services
{
	/// <summary>
	/// Builds a PNG in memory: every row is filter byte 0 then width*4 bytes of 255, zlib-packed
	/// into one IDAT chunk after an 8-bit RGBA IHDR, and each chunk ends with its big-endian CRC-32
	/// over type and data.
	/// </summary>
	internal static class BlankPng
	{
		/// <summary>PNG bytes of a white, opaque picture of the given size.</summary>
		public static byte[] Make(int width, int height)
		{
			var raw = new MemoryStream();
			for (int y = 0; y < height; y++)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width * 4; x++)
				{
					raw.WriteByte(255);
				}
			}
			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
			{
				raw.Position = 0;
				raw.CopyTo(z);
			}

			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new byte[13];
			WriteInt(header, 0, width);
			WriteInt(header, 4, height);
			header[8] = 8;   // bits per channel
			header[9] = 6;   // RGBA
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			var len = new byte[4];
			WriteInt(len, 0, data.Length);
			s.Write(len, 0, 4);
			byte[] typeBytes = Encoding.ASCII.GetBytes(type);
			s.Write(typeBytes, 0, 4);
			s.Write(data, 0, data.Length);
			uint crc = Crc(Crc(0xFFFFFFFFu, typeBytes), data) ^ 0xFFFFFFFFu;
			var crcBytes = new byte[4];
			WriteInt(crcBytes, 0, (int)crc);
			s.Write(crcBytes, 0, 4);
		}

		private static uint Crc(uint crc, byte[] data)
		{
			foreach (byte b in data)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
				}
			}
			return crc;
		}

		private static void WriteInt(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}
	}
}

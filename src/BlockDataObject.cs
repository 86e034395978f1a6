/*
 * Packs a block's seven short fields into a 14-byte little-endian record and encodes it as Base64,
 * and decodes such a string back. Serialize and DeSerialize must use the same field order.
 * DataParsingManager joins many of these strings with '_' and '&', and neither character occurs in
 * the Base64 alphabet.
 */
using System.IO;
using System;

public class BlockDataObject
{
	public BlockDataObject()
	{
	}

	public short blockType
	{
		get;
		set;
	}

	public short colorType
	{
		get;
		set;
	}

	public short obstacleType
	{
		get;
		set;
	}

    public short obstacleLayerType
    {
        get;
        set;
    }

	public short positionX
	{
		get;
		set;
	}

	public short positionY
	{
		get;
		set;
	}

	public short modeIndex
	{
		get;
		set;
	}

	public static string Serialize(BlockDataObject data)
	{
		string result = string.Empty;

		using(MemoryStream memStream = new MemoryStream())
		{
			BinaryWriter binWriter = new BinaryWriter(memStream);

			// binary serialize
			binWriter.Write(data.blockType);
			binWriter.Write(data.colorType);
			binWriter.Write(data.obstacleType);
			binWriter.Write(data.positionX);
			binWriter.Write(data.positionY);
			binWriter.Write(data.modeIndex);
			binWriter.Write(data.obstacleLayerType);

			binWriter.Flush();
			// Rewinds the stream so the reader copies all 14 written bytes. Those 14 bytes encode
			// to a 20-character Base64 string.
			memStream.Position = 0;

			// convert to base64 string
			BinaryReader reader = new BinaryReader(memStream);
			Byte[] bytes = reader.ReadBytes(Convert.ToInt32(memStream.Length));
			result = Convert.ToBase64String(bytes);
			
			binWriter.Close();
			reader.Close();
		}

		return result;
	}

	/// <summary>
	/// Reads fields in the same order Serialize writes them, with obstacleLayerType last. Text that
	/// is not valid Base64 makes FromBase64String throw FormatException. Fewer than 14 decoded
	/// bytes makes ReadInt16 throw EndOfStreamException.
	/// </summary>
	public static BlockDataObject DeSerialize(string base64DataString)
	{
		BlockDataObject data = null;

		using(MemoryStream memStream = new MemoryStream(Convert.FromBase64String(base64DataString)))
		{
			BinaryReader binReader = new BinaryReader(memStream);

			data = new BlockDataObject();
			data.blockType = binReader.ReadInt16();
			data.colorType = binReader.ReadInt16();
			data.obstacleType = binReader.ReadInt16();
			data.positionX = binReader.ReadInt16();
			data.positionY = binReader.ReadInt16();
			data.modeIndex = binReader.ReadInt16();
			data.obstacleLayerType = binReader.ReadInt16();

			binReader.Close();
		}

		return data;
	}
}

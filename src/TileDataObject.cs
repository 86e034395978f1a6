using System;
using System.IO;

/// <summary>
/// One board tile of a level's tile_data: its cell, tile type (TileObjectDefine.TileType), top layer
/// (TileObjectDefine.TopLayerType), index (warp pairs) and whether blocks drop in from it.
/// Stored in level data as base64 of its binary fields, tiles joined by '_' (see DataParsingManager).
/// </summary>
public class TileDataObject
{
    /// <summary>
    /// A new tile is a normal tile with no top layer; the other fields start at 0 or false.
    /// </summary>
    public TileDataObject()
    {
        tileType = (short)TileObjectDefine.TileType.Tile_Normal;
        topLayerType = (short)TileObjectDefine.TopLayerType.None;
    }

    public short tileType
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

    public bool isDropStartPoint
    {
        get;
        set;
    }

    public short topLayerType
    {
        get;
        set;
    }

    public short tileIndex
    {
        get;
        set;
    }

    /// <summary>
    /// Fixed little-endian layout of 11 bytes: tileType(2), positionX(2), positionY(2),
    /// isDropStartPoint(1), topLayerType(2), tileIndex(2). In base64 that is 16 characters, with
    /// one '=' of padding.
    /// </summary>
    public static string Serialize(TileDataObject data)
    {
        string result = string.Empty;

        using (MemoryStream memStream = new MemoryStream())
        {
            BinaryWriter binWriter = new BinaryWriter(memStream);

            // binary serialize
            binWriter.Write(data.tileType);
            binWriter.Write(data.positionX);
            binWriter.Write(data.positionY);
            binWriter.Write(data.isDropStartPoint);
            binWriter.Write(data.topLayerType);
            binWriter.Write(data.tileIndex);

            // Flushed before ToArray so every written field is in the buffer.
            binWriter.Flush();

            // convert to base64 string
            result = Convert.ToBase64String(memStream.ToArray());

            binWriter.Close();
        }

        return result;
    }

    /// <summary>
    /// Reads fields in exactly the order Serialize writes them. Invalid base64 throws
    /// FormatException, and fewer than 11 bytes throws EndOfStreamException.
    /// </summary>
    public static TileDataObject DeSerialize(string base64DataString)
    {
        TileDataObject data = null;

        using (MemoryStream memStream = new MemoryStream(Convert.FromBase64String(base64DataString)))
        {
            BinaryReader binReader = new BinaryReader(memStream);

            data = new TileDataObject();
            data.tileType = binReader.ReadInt16();
            data.positionX = binReader.ReadInt16();
            data.positionY = binReader.ReadInt16();
            data.isDropStartPoint = binReader.ReadBoolean();
            data.topLayerType = binReader.ReadInt16();
            data.tileIndex = binReader.ReadInt16();

            binReader.Close();
        }

        return data;
    }
}

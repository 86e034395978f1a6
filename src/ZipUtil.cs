/*
 * Stores byte arrays as a 4-byte length prefix followed by a BZip2 stream and reads that format
 * back. Compression writes the prefix and the compressed data into one memory stream before saving
 * it to a file. Decompression reads the prefix to size the output buffer, then reads that many
 * bytes. The coroutine versions spread the work over frames in fixed chunks, and CoDecompressBytes
 * also parses the result as JSON level data into GameDataManager.LevelData. The instance persists
 * across scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.IO;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.BZip2;


public class ZipUtil : Singleton<ZipUtil>
{
    void Awake()
    {
        // Keeping the object across scene loads stops a scene change from cutting off coroutines
        // started by AsyncLoadFileData.
        DontDestroyOnLoad(Instance);
    }

    /// <summary>
    /// blockSize is the BZip2 block size level, from 1 to 9 in units of 100 KB.
    /// </summary>
    public static void CompressBytesToFile(byte[] data, string fileName, int blockSize = 1)
    {
        using (var msBZip2 = new MemoryStream())
        {
            int size = data.Length;
            using (BinaryWriter writer = new BinaryWriter(msBZip2))
            {
                writer.Write(size);
                // Leaving this block flushes the final compressed data, so ToArray comes after it.
                using (BZip2OutputStream BZip2OutStream = new BZip2OutputStream(msBZip2, blockSize))
                {
                    BZip2OutStream.Write(data, 0, size);
                }
                File.WriteAllBytes(fileName, msBZip2.ToArray());
            }
        }
    }

    IEnumerator CoCompressFile(byte[] data, string fileName)
    {
        using (var msBZip2 = new MemoryStream(data.Length))
        {
            int size = data.Length;
            using (BinaryWriter writer = new BinaryWriter(msBZip2))
            {
                writer.Write(size);
                using (BZip2OutputStream BZip2OutStream = new BZip2OutputStream(msBZip2))
                {
                    // For 2500 bytes, two 1024-byte chunks are written, one per frame, then the
                    // remaining 452 bytes from offset 2048.
                    int nLoopCount = size / 1024;
                    for (int i = 0; i < nLoopCount; ++i)
                    {
                        BZip2OutStream.Write(data, i*1024, 1024);
                        yield return null;
                    }

                    int nRestSize = size % 1024;
                    BZip2OutStream.Write(data, size - nRestSize, nRestSize);
                }
                File.WriteAllBytes(fileName, msBZip2.ToArray());
            }
        }
    }

    public static byte[] DecompressBytesFromFile(string zipFileName)
    {
        var data = File.ReadAllBytes(zipFileName);
        return DecompressBytes(data);
    }

    public static byte[] DecompressBytes(byte[] data)
    {
        //decompress...
        using (var msBZip2 = new MemoryStream(data))
        {
            using (BinaryReader reader = new BinaryReader(msBZip2))
            {
                // The prefix written by the compress methods must come first; it gives the exact
                // length of the output buffer.
                int size = reader.ReadInt32();
                using (BZip2InputStream isBZip2 = new BZip2InputStream(msBZip2))
                {
                    byte[] bytesUncompressed = new byte[size];

                    isBZip2.Read(bytesUncompressed, 0, size);
                    return bytesUncompressed;
                }
            }
        }
    }

    public void AsyncLoadFileData(byte[] data)
    {
        StartCoroutine(CoDecompressBytes(data));
    }

    public IEnumerator CoDecompressBytes(byte[] data)
    {
        Debug.LogFormat("DecompressBytesFromFile start : {0}", Time.realtimeSinceStartup);

        using (var msBZip2 = new MemoryStream(data))
        {
            using (BinaryReader reader = new BinaryReader(msBZip2))
            {
                int size = reader.ReadInt32();
                using (BZip2InputStream isBZip2 = new BZip2InputStream(msBZip2))
                {
                    byte[] bytesUncompressed = new byte[size];

                    // For 150000 bytes, two 65536-byte chunks are read, one per frame, then 18928
                    // bytes from offset 131072.
                    int nLoopCount = size / 65536;
                    for (int i = 0; i < nLoopCount; ++i)
                    {
                        isBZip2.Read(bytesUncompressed, i*65536, 65536);
                        yield return null;
                    }

                    int nRestSize = size % 65536;
                    isBZip2.Read(bytesUncompressed, size-nRestSize, nRestSize);
                    // The bytes are decoded as UTF-8 JSON, and only the first container in the
                    // list is kept.
                    var gameLevelDataList = JsonHelper.FromJson<GameLevelDataContainer>(Encoding.UTF8.GetString(bytesUncompressed));
                    GameDataManager.LevelData = gameLevelDataList[0]; // save level data
                    Debug.LogFormat("DecompressBytesFromFile end : {0}", Time.realtimeSinceStartup);
                }
            }
        }

    }
}

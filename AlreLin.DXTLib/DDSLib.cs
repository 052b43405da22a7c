using System;
using System.IO;
using System.Text;

using Microsoft.Xna.Framework.Graphics;


namespace AlreLin.DXTLib
{
    /// <summary>
    /// Reads and writes DXT1, DXT3 and DXT5 textures as DDS data: the magic "DDS ", a 124-byte
    /// little-endian header, then the data of each level, the top level first.
    /// </summary>
    public class DDSLib
    {
        private const int HEADER_SIZE = 124;
        private const int PIXELFORMAT_SIZE = 32;

        private const int DDSD_CAPS = 0x1, DDSD_HEIGHT = 0x2, DDSD_WIDTH = 0x4, DDSD_PIXELFORMAT = 0x1000, DDSD_MIPMAPCOUNT = 0x20000, DDSD_LINEARSIZE = 0x80000;
        private const int DDPF_FOURCC = 0x4;
        private const int DDSCAPS_COMPLEX = 0x8, DDSCAPS_TEXTURE = 0x1000, DDSCAPS_MIPMAP = 0x400000;

        private static readonly string[] FourCCs = { "DXT1", "DXT3", "DXT5" };
        private static readonly SurfaceFormat[] Formats = { SurfaceFormat.Dxt1, SurfaceFormat.Dxt3, SurfaceFormat.Dxt5 };

        private DDSLib() { }


        /// <summary>
        /// Read a DDS texture that starts at streamOffset, without reversing bytes.
        /// </summary>
        public static void DDSFromStream(Stream stream, GraphicsDevice device, int streamOffset, bool loadMipMap, out Texture2D texture)
        {
            DDSFromStream(stream, device, streamOffset, loadMipMap, false, out texture);
        }

        /// <summary>
        /// Read a DDS texture that starts at streamOffset. Without loadMipMap only the top level is
        /// read; reverseBytes swaps the two bytes of every 16-bit word of the level data.
        /// </summary>
        public static void DDSFromStream(Stream stream, GraphicsDevice device, int streamOffset, bool loadMipMap, bool reverseBytes, out Texture2D texture)
        {
            stream.Seek(streamOffset, SeekOrigin.Begin);
            BinaryReader reader = new BinaryReader(stream, Encoding.ASCII, true);

            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "DDS " || reader.ReadInt32() != HEADER_SIZE)
                throw new InvalidDataException("The stream holds no DDS data at offset " + streamOffset + ".");

            reader.ReadInt32(); // flags
            int height = reader.ReadInt32();
            int width = reader.ReadInt32();
            reader.ReadBytes(8); // linear size, depth
            int mipMapCount = reader.ReadInt32();
            int levelCount = loadMipMap ? Math.Max(1, mipMapCount) : 1;
            reader.ReadBytes(11 * 4 + 8); // reserved, pixel format size and flags

            string fourCC = Encoding.ASCII.GetString(reader.ReadBytes(4));
            int formatIndex = Array.IndexOf(FourCCs, fourCC);
            if (formatIndex < 0)
                throw new NotSupportedException("DDS format " + fourCC + " is not DXT1, DXT3 or DXT5.");
            reader.ReadBytes(5 * 4 + 5 * 4); // bit count and masks, caps and reserved

            texture = new Texture2D(device, width, height, levelCount > 1, Formats[formatIndex]);
            for (int level = 0; level < levelCount; level++)
            {
                byte[] data = reader.ReadBytes(LevelSize(width, height, level, texture.Format));
                if (reverseBytes)
                    SwapBytePairs(data);
                texture.SetData(level, null, data, 0, data.Length);
            }
        }

        /// <summary>
        /// Write a DXT texture as DDS data starting at streamOffset. Without saveMipMap only the
        /// top level is written; reverseByteOrder swaps the two bytes of every 16-bit word of the
        /// level data.
        /// </summary>
        public static void DDSToStream(Stream stream, int streamOffset, bool saveMipMap, Texture2D texture, bool reverseByteOrder)
        {
            int formatIndex = Array.IndexOf(Formats, texture.Format);
            if (formatIndex < 0)
                throw new NotSupportedException("Texture format " + texture.Format + " is not DXT1, DXT3 or DXT5.");

            int levelCount = saveMipMap ? texture.LevelCount : 1;
            bool mipMaps = levelCount > 1;

            stream.Seek(streamOffset, SeekOrigin.Begin);
            BinaryWriter writer = new BinaryWriter(stream, Encoding.ASCII, true);

            writer.Write(Encoding.ASCII.GetBytes("DDS "));
            writer.Write(HEADER_SIZE);
            writer.Write(DDSD_CAPS | DDSD_HEIGHT | DDSD_WIDTH | DDSD_PIXELFORMAT | DDSD_LINEARSIZE | (mipMaps ? DDSD_MIPMAPCOUNT : 0));
            writer.Write(texture.Height);
            writer.Write(texture.Width);
            writer.Write(LevelSize(texture.Width, texture.Height, 0, texture.Format));
            writer.Write(0); // depth
            writer.Write(levelCount);
            writer.Write(new byte[11 * 4]); // reserved

            writer.Write(PIXELFORMAT_SIZE);
            writer.Write(DDPF_FOURCC);
            writer.Write(Encoding.ASCII.GetBytes(FourCCs[formatIndex]));
            writer.Write(new byte[5 * 4]); // bit count and masks

            writer.Write(DDSCAPS_TEXTURE | (mipMaps ? DDSCAPS_COMPLEX | DDSCAPS_MIPMAP : 0));
            writer.Write(new byte[4 * 4]); // caps2, caps3, caps4 and reserved

            for (int level = 0; level < levelCount; level++)
            {
                byte[] data = new byte[LevelSize(texture.Width, texture.Height, level, texture.Format)];
                texture.GetData(level, null, data, 0, data.Length);
                if (reverseByteOrder)
                    SwapBytePairs(data);
                writer.Write(data);
            }
            writer.Flush();
        }

        /// <summary>
        /// Bytes of one level: 4x4 blocks of 8 bytes for DXT1 and 16 for DXT3 and DXT5.
        /// </summary>
        private static int LevelSize(int width, int height, int level, SurfaceFormat format)
        {
            int blocksWide = Math.Max(1, ((width >> level) + 3) / 4);
            int blocksHigh = Math.Max(1, ((height >> level) + 3) / 4);
            return blocksWide * blocksHigh * (format == SurfaceFormat.Dxt1 ? 8 : 16);
        }

        /// <summary>
        /// Swaps the two bytes of every 16-bit word, the order in which a console keeps DXT blocks.
        /// </summary>
        private static void SwapBytePairs(byte[] data)
        {
            for (int i = 0; i + 1 < data.Length; i += 2)
            {
                byte first = data[i];
                data[i] = data[i + 1];
                data[i + 1] = first;
            }
        }
    }
}

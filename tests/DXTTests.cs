/*
 * Round-trips seeded random DXT data through DXTIO on the shared Host device. Texture fills every
 * level of a 16x16 mipmapped texture and hands the bytes back through the caller's array. The
 * facts write that texture with several WriteDXT overloads, then either load it back with the
 * matching LoadDXT overload or read the raw bytes at known offsets. Both then compare the levels
 * that survive on the device.
 */
using System;
using System.IO;
using System.Linq;
using AlreLin.DXTLib;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests
{
    public class DXTTests
    {
        // 16x16 has the levels 16, 8, 4, 2 and 1; MonoGame's GL backend keeps only those of 4x4 and up.
        const int Size = 16, LevelCount = 5, ComparedLevels = 3;

        /// <summary>
        /// Blocks per side are the level width divided by four, at least one. For DXT1, level 0 is
        /// 4x4 blocks of 8 bytes, which is 128 bytes, and level 2 is one block of 8. Levels 3 and
        /// 4, at 2 and 1 pixels, still take one block each.
        /// </summary>
        static int LevelBytes(int level, SurfaceFormat format) =>
            Math.Max(1, (Size >> level) / 4) * Math.Max(1, (Size >> level) / 4) * (format == SurfaceFormat.Dxt1 ? 8 : 16);

        static Texture2D Texture(SurfaceFormat format, byte[][] levels)
        {
            Texture2D texture = new Texture2D(Host.Device, Size, Size, true, format);
            for (int level = 0; level < LevelCount; level++)
            {
                // Seeding with the level number makes each level's bytes differ from the others,
                // yet repeat across runs.
                levels[level] = Host.RandomBytes(LevelBytes(level, format), level);
                texture.SetData(level, null, levels[level], 0, levels[level].Length);
            }
            return texture;
        }

        static void AssertLevels(byte[][] levels, Texture2D texture)
        {
            // Only the levels of 4x4 pixels and up are compared, as the note on the constants
            // explains.
            for (int level = 0; level < ComparedLevels; level++)
            {
                byte[] data = new byte[levels[level].Length];
                texture.GetData(level, null, data, 0, data.Length);
                Assert.Equal(levels[level], data);
            }
        }

        [Fact]
        public void LoadsWhatWasWrittenWithEveryOverload()
        {
            byte[][] levels = new byte[LevelCount][];
            Texture2D written = Texture(SurfaceFormat.Dxt1, levels);
            Texture2D loaded;

            // The stream is not rewound between the write and the load, so LoadDXT has to seek to
            // the start of the data itself.
            MemoryStream plain = new MemoryStream();
            DXTIO.WriteDXT(plain, written);
            DXTIO.LoadDXT(plain, Host.Device, out loaded);
            Assert.Equal(SurfaceFormat.Dxt1, loaded.Format);
            Assert.Equal((Size, Size, LevelCount), (loaded.Width, loaded.Height, loaded.LevelCount));
            AssertLevels(levels, loaded);

            MemoryStream reversed = new MemoryStream();
            // The bytes are swapped on write and swapped back on load; the two swaps cancel, so
            // the original levels come back.
            DXTIO.WriteDXT(reversed, written, true);
            DXTIO.LoadDXT(reversed, Host.Device, true, out loaded);
            AssertLevels(levels, loaded);

            MemoryStream offset = new MemoryStream();
            // Ten junk bytes come first; writing and loading at offset 10 must leave them alone
            // and skip them.
            offset.Write(Host.RandomBytes(10, 10));
            DXTIO.WriteDXT(offset, 10, written);
            DXTIO.LoadDXT(offset, Host.Device, 10, out loaded);
            AssertLevels(levels, loaded);

            // The test expects the first four of these seeded bytes not to read as the DDS magic,
            // so the load must throw InvalidDataException.
            Assert.Throws<InvalidDataException>(() => DXTIO.LoadDXT(new MemoryStream(Host.RandomBytes(200, 3)), Host.Device, out loaded));
        }

        [Fact]
        public void WritesHeaderAndLevelsAtTheOffsetReversedWhenAsked()
        {
            byte[][] levels = new byte[LevelCount][];
            Texture2D texture = Texture(SurfaceFormat.Dxt5, levels);

            MemoryStream stream = new MemoryStream();
            DXTIO.WriteDXT(stream, texture);
            byte[] file = stream.ToArray();
            // The magic sits at 0 and the header size at 4. Flags, height, width, linear size,
            // depth and level count fill 8 to 28, 44 reserved bytes start at 32, and the
            // pixel-format size and flags sit at 76 and 80. That puts the four-character code at
            // 84.
            Assert.Equal("DDS DXT5", Ascii(file, 0) + Ascii(file, 84));
            Assert.Equal(new[] { 124, Size, Size, LevelCount }, new[] { 4, 12, 16, 28 }.Select(at => BitConverter.ToInt32(file, at)));
            // Level data starts right after the 4-byte magic and the 124-byte header, at 128: the
            // top level, then the next.
            Assert.Equal(levels[0].Concat(levels[1]), file.Skip(128).Take(levels[0].Length + levels[1].Length));

            stream = new MemoryStream();
            DXTIO.WriteDXT(stream, 6, texture);
            // At offset 6, the header and the data both shift by 6 bytes.
            Assert.Equal(levels[0], stream.ToArray().Skip(6 + 128).Take(levels[0].Length));

            stream = new MemoryStream();
            DXTIO.WriteDXT(stream, 6, texture, true);
            file = stream.ToArray();
            Assert.Equal("DDS ", Ascii(file, 6));
            Assert.Equal(124, BitConverter.ToInt32(file, 6 + 4));
            // Every 16-bit word is swapped: the first two bytes of the level trade places, and its
            // last byte lands one before the end of the level.
            Assert.Equal(levels[0][1], file[6 + 128]);
            Assert.Equal(levels[0][0], file[6 + 129]);
            Assert.Equal(levels[0][^1], file[6 + 128 + levels[0].Length - 2]);

            // The default format of a texture built this way is Color, which is not a DXT format,
            // so the write must refuse it.
            Assert.Throws<NotSupportedException>(() => DXTIO.WriteDXT(new MemoryStream(), new Texture2D(Host.Device, 4, 4)));
        }

        static string Ascii(byte[] file, int at) => System.Text.Encoding.ASCII.GetString(file, at, 4);
    }
}

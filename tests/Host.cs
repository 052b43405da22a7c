using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Tests
{
    /// <summary>
    /// The one game whose GraphicsDevice and services every test uses, and the .xnb files that
    /// the tests load through MonoGame's ContentManager.
    /// </summary>
    static class Host
    {
        public static readonly Game Game = CreateGame();
        public static GraphicsDevice Device => Game.GraphicsDevice;

        static readonly string Folder = Directory.CreateTempSubdirectory("xnb").FullName;

        static Game CreateGame()
        {
            Game game = new Game();
            GraphicsDeviceManager manager = new GraphicsDeviceManager(game);
            ((IGraphicsDeviceManager)manager).CreateDevice();
            return game;
        }

        /// <summary>
        /// Writes an .xnb that lists the readers by name, with the payload read by the first one,
        /// and loads it with a new ContentManager.
        /// </summary>
        public static T Load<T>(Action<BinaryWriter> payload, params string[] readers)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            writer.Write7BitEncodedInt(readers.Length);
            foreach (string reader in readers)
            {
                writer.Write(reader);
                writer.Write(0);
            }
            writer.Write7BitEncodedInt(0);
            writer.Write7BitEncodedInt(1);
            payload(writer);

            string name = Guid.NewGuid().ToString("N");
            using (BinaryWriter file = new BinaryWriter(File.Create(Path.Combine(Folder, name + ".xnb"))))
            {
                file.Write("XNBw"u8);
                file.Write((byte)5);
                file.Write((byte)0);
                file.Write(10 + (int)body.Length);
                file.Write(body.ToArray());
            }
            return new ContentManager(Game.Services, Folder).Load<T>(name);
        }

        public static byte[] RandomBytes(int count, int seed)
        {
            byte[] bytes = new byte[count];
            new Random(seed).NextBytes(bytes);
            return bytes;
        }
    }
}

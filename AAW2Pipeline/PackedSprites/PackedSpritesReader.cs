using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace AAW2Pipeline.PackedSprites
{
    /// <summary>
    /// Texture2D + sprite info
    /// </summary>
    public class PackedSpritesTexture : IDisposable
    {
        /// <summary>
        /// A list of all sprites
        /// </summary>
        public List<PackedSprite> Sprites { get; private set; }

        /// <summary>
        /// The atlas of all sprites
        /// </summary>
        public Texture2D TextureAtlas { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sprites">The list of sprites</param>
        /// <param name="atlas">The texture2d that contains all of the sprites</param>
        public PackedSpritesTexture(List<PackedSprite> sprites, Texture2D atlas)
        {
            // The list is kept by reference, not copied.
            Sprites = sprites;
            TextureAtlas = atlas;
        }

        /// <summary>
        /// Dispose the object.
        /// </summary>
        public void Dispose()
        {
            // Dispose empties the list the caller passed in and disposes the shared atlas, so
            // nothing else may hold on to either one.
            if (Sprites != null)
            {
                Sprites.Clear();
            }

            if (TextureAtlas != null)
            {
                TextureAtlas.Dispose();
            }

            // The properties are set to null so that a second Dispose call does nothing.
            Sprites = null;
            TextureAtlas = null;
        }
    };

    /// <summary>
    /// Basic sprite struct
    /// </summary>
    public struct PackedSprite
    {
        /// <summary>
        /// Sprite's name
        /// </summary>
        public string Name;
        
        /// <summary>
        /// Sprite's frame in the packed texture
        /// </summary>
        public Rectangle PackedFrame;

        /// <summary>
        /// Sprite's frame in it's unpacked texture
        /// </summary>
        public Rectangle? OriginalFrame;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Sprite name</param>
        /// <param name="frame">Frame within the packed texture</param>
        /// <param name="origFrame">Original frame</param>
        public PackedSprite(string name, Rectangle frame, Rectangle? origFrame)
            : this()
        {
            Name = name;
            PackedFrame = frame;
            OriginalFrame = origFrame;
        }
    };

    /// <summary>
    /// Content pipeline extension to read a PackedSpritesTexture object
    /// </summary>
    public class PackedSpriteReader : ContentTypeReader<PackedSpritesTexture>
    {
        /// <summary>
        /// The assembly-qualified name is tied to this exact framework assembly version and public
        /// key token. Because of that, Type.GetType only finds the type when that build is present.
        /// </summary>
        private const string TEXTURE2DREADER_ASSEMBLYQUALIFIED_NAME = "Microsoft.Xna.Framework.Content.Texture2DReader, Microsoft.Xna.Framework.Graphics, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553";

        /// <summary>
        /// existingInstance is ignored and a new object is always built, unlike the other readers.
        /// </summary>
        protected override PackedSpritesTexture Read(ContentReader input, PackedSpritesTexture existingInstance)
        {
            // Read the sprite data
            int count = input.ReadInt32();
            List<PackedSprite> sprites = new List<PackedSprite>(count);

            for (int i = 0; i < count; i++)
            {
                // Each sprite is written as a name, four ints for the packed frame (x, y, width,
                // height), a flag, and then four more ints only when the flag is true.
                sprites.Add(new PackedSprite(
                                 input.ReadString(),
                                 new Rectangle(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32()),
                                 input.ReadBoolean() ? new Rectangle?(new Rectangle(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32())) : new Rectangle?()));
            }

            // Read the texture 2d data
            Texture2D textureAtlas = null;

            // Passing true makes a missing type throw instead of returning null.
            Type type = Type.GetType(TEXTURE2DREADER_ASSEMBLYQUALIFIED_NAME, true);
            object texture2DReader = Activator.CreateInstance(type);
            // The framework's texture reader is not public, so its protected Read(ContentReader,
            // Texture2D) is found through reflection and then called on the same stream.
            System.Reflection.MethodInfo readMethod = type.GetMethod("Read", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new Type[] { typeof(ContentReader), typeof(Texture2D) }, null);
            // Passing null as the existing texture makes the reader create a new Texture2D from
            // the bytes that follow the sprite data.
            textureAtlas = readMethod.Invoke(texture2DReader, new object[] { input, null }) as Texture2D;

            return new PackedSpritesTexture(sprites, textureAtlas);
        }
    }
}

using System.IO;

using Microsoft.Xna.Framework.Graphics;


namespace AlreLin.DXTLib
{
    /// <summary>
    /// Provides functions for reading and writing DXT textures.
    /// </summary>
    public class DXTIO
    {
        /// <summary>
        /// Private constructor keeps the class from being instantiated; every member is static and
        /// is called through the type name.
        /// </summary>
        private DXTIO() { }
        
        
        /// <summary>
        /// Read a DXT1 texture from a stream.
        /// </summary>
        public static void LoadDXT(Stream stream, GraphicsDevice graphicsDevice, out Texture2D loadedTexture)
        {
            // Reads from offset 0; the fixed true argument is passed to every DDSLib call in this
            // class, so loads and writes stay consistent.
            DDSLib.DDSFromStream(stream, graphicsDevice, 0, true, out loadedTexture);
        }
        /// <summary>
        /// Read a DXT1 texture from a stream.
        /// </summary>
        public static void LoadDXT(Stream stream, GraphicsDevice graphicsDevice, bool reverseBytes, out Texture2D loadedTexture)
        {
            DDSLib.DDSFromStream(stream, graphicsDevice, 0, true, reverseBytes, out loadedTexture);
        }

        /// <summary>
        /// Read a DXT1 texture from a stream.
        /// </summary>
        public static void LoadDXT(Stream stream, GraphicsDevice graphicsDevice, int offset, out Texture2D loadedTexture)
        {
            // No reverseBytes argument is passed here, so byte-order handling is whatever this
            // DDSLib overload does.
            DDSLib.DDSFromStream(stream, graphicsDevice, offset, true, out loadedTexture);
        }


        /// <summary>
        /// Write a DXT1 texture to a stream.
        /// </summary>
        public static void WriteDXT(Stream stream, Texture2D texture)
        {
            // Defaults to offset 0 with no byte reversal.
            WriteDXT(stream, texture, false);
        }
        /// <summary>
        /// Write a DXT1 texture to a stream.
        /// </summary>
        public static void WriteDXT(Stream stream, Texture2D texture, bool reverseByteOrder)
        {
            DDSLib.DDSToStream(stream, 0, true, texture, reverseByteOrder);
        }
        /// <summary>
        /// Write a DXT1 texture to a stream.
        /// </summary>
        public static void WriteDXT(Stream stream, int offset, Texture2D texture)
        {
            // Keeps the caller's offset but never reverses bytes; use the four-argument overload
            // to reverse.
            WriteDXT(stream, offset, texture, false);
        }
        /// <summary>
        /// Write a DXT1 texture to a stream.
        /// </summary>
        public static void WriteDXT(Stream stream, int offset, Texture2D texture, bool reverseByteOrder)
        {
            DDSLib.DDSToStream(stream, offset, true, texture, reverseByteOrder);
        }
    }
}

// Stand-in for XNA 4.0's Texture2DReader in Microsoft.Xna.Framework.Graphics, Version=4.0.0.0,
// which PackedSpriteReader finds by that name. It hands on to MonoGame's own texture reader.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class Texture2DReader : ContentTypeReader<Texture2D>
    {
        /// <summary>
        /// Reads the texture with the Texture2D reader that the .xnb header lists; MonoGame maps
        /// XNA's reader names onto its own.
        /// </summary>
        protected override Texture2D Read(ContentReader input, Texture2D existingInstance)
        {
            return input.ReadRawObject<Texture2D>(existingInstance);
        }
    }
}

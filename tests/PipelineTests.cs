/*
 * Builds .xnb files by hand through Host.Load and checks how the AAW2Pipeline readers turn them
 * into moves, accessories and packed sprites. Each fact writes its payload in the field order the
 * reader consumes and names that reader; the sprite fact also names a texture reader for the atlas
 * that follows. The facts then assert on every field of the result and on its lookups by ID or
 * index, its events or its disposal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AAW2Pipeline.Accessories;
using AAW2Pipeline.Moves;
using AAW2Pipeline.PackedSprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests
{
    public class PipelineTests
    {
        /// <summary>
        /// Several flags OR-ed together and written as a long, so the test shows that a combined
        /// value round-trips, not just a single member.
        /// </summary>
        const MoveCategory Category = MoveCategory.QuickGrapple | MoveCategory.CornerGrapple | MoveCategory.IrishWhipFinisher;

        /// <summary>
        /// Writes one move in payload order: display name, ID, the receive, reversal and
        /// reversal-receive IDs, category, body part, ten frame numbers, two flags and the sponsor.
        /// </summary>
        static void WriteMove(BinaryWriter writer, string id)
        {
            foreach (string text in new[] { "Name " + id, id, "receive", "reversal", "reversal receive" })
                writer.Write(text);
            writer.Write((long)Category);
            writer.Write((int)MoveBodyPart.Back);
            // Frames 11 through 20 are all distinct, so each frame property can be matched to its
            // slot by value, in the order the assertion lists them.
            for (int frame = 11; frame <= 20; frame++)
                writer.Write(frame);
            // HasImpact is written true and HasRotation false; because they differ, reading them
            // in swapped order would fail the test.
            writer.Write(true);
            writer.Write(false);
            writer.Write("sponsor");
        }

        [Fact]
        public void LoadsMovesWithEveryFieldAndEventInPlace()
        {
            MovesReadOnlyCollection moves = Host.Load<MovesReadOnlyCollection>(writer =>
            {
                // The move count comes before the moves themselves.
                writer.Write(2);
                WriteMove(writer, "first");
                WriteMove(writer, "second");
            }, "AAW2Pipeline.Moves.MovesReader, AAW2Pipeline");

            Assert.Equal(2, moves.Count);
            // A lookup by ID returns the same object as the lookup by position, and an unknown ID
            // gives null rather than throwing.
            Move move = moves["second"];
            Assert.Same(moves[1], move);
            Assert.Null(moves["missing"]);
            Assert.Equal("Name second", move.DisplayName);
            Assert.Equal(("receive", "reversal", "reversal receive"), (move.ReceiveID, move.ReversalID, move.ReversalReceiveID));
            Assert.Equal(Category, move.Category);
            Assert.Equal(MoveBodyPart.Back, move.BodyPart);
            Assert.Equal(new[] { 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 }, new[] {
                move.AnimationOverFrame, move.SoundEffectMatSlamFrame, move.SoundEffect1Frame, move.SoundEffect2Frame, move.SoundEffect3Frame,
                move.ReversalStartFrame, move.ReversalEndFrame, move.ActionStartFrame, move.ActionEndFrame, move.AnimationReceiveEndFrame });
            Assert.True(move.HasImpact);
            Assert.False(move.HasRotation);
            Assert.Equal("sponsor", move.SponsoredBy);

            // Each event passes the frame stored in the move together with the wrestler ID given
            // to the Invoke method; the handler records both.
            List<(int, int)> fired = new List<(int, int)>();
            Move.TriggerEvent handler = (frame, wrestlerId) => fired.Add((frame, wrestlerId));
            move.OnAnimationOver += handler;
            move.OnSoundEffectMatSlam += handler;
            move.OnSoundEffect1 += handler;
            move.OnSoundEffect2 += handler;
            move.OnSoundEffect3 += handler;
            move.OnReversalStart += handler;
            move.OnReversalEnd += handler;
            move.OnActionStart += handler;
            move.OnActionEnd += handler;
            move.OnAnimationReceiveEnd += handler;
            // Kept in the same order as the frame values, so invokes[i] must raise exactly one
            // event with frame 11 + i. For example, InvokeSoundEffect2 at i = 3 must record (14,
            // 7).
            Action<int>[] invokes = {
                move.InvokeAnimationOver, move.InvokeSoundEffectMatSlam, move.InvokeSoundEffect1, move.InvokeSoundEffect2, move.InvokeSoundEffect3,
                move.InvokeReversalStart, move.InvokeReversalEnd, move.InvokeActionStart, move.InvokeActionEnd, move.InvokeAnimationReceiveEnd };
            for (int i = 0; i < invokes.Length; i++)
            {
                invokes[i](7);
                // Assert.Single fails if an Invoke raised no event or more than one, which catches
                // events wired to the wrong Invoke.
                Assert.Equal((11 + i, 7), Assert.Single(fired));
                fired.Clear();
            }

            // After ClearEvents no subscription remains: every Invoke must then raise nothing and
            // must not throw.
            move.ClearEvents();
            foreach (Action<int> invoke in invokes)
                invoke(7);
            Assert.Empty(fired);
        }

        [Fact]
        public void LoadsAccessoriesAndResolvesTheirObjectType()
        {
            AccessoriesReadOnlyCollection accessories = Host.Load<AccessoriesReadOnlyCollection>(writer =>
            {
                writer.Write(2);
                // Each accessory is an assembly-qualified type name, an index, a display name, an
                // ID and a model path. typeof(Move) gives a name that resolves; the second name
                // does not.
                foreach ((string type, int index, string id) in new[] { (typeof(Move).AssemblyQualifiedName, 3, "hat"), ("AAW2.NoSuchType, AAW2", 4, "belt") })
                {
                    writer.Write(type);
                    writer.Write(index);
                    writer.Write("Display " + id);
                    writer.Write(id);
                    writer.Write("Models/" + id);
                }
            }, "AAW2Pipeline.Accessories.AccessoriesReader, AAW2Pipeline");

            Assert.Equal(2, accessories.Count);
            // The lookup by ID returns a nullable value, hence .Value; the accessories are
            // compared by value, not by reference.
            AttachmentDescription hat = accessories["hat"].Value;
            Assert.Equal(accessories[0], hat);
            Assert.Equal(typeof(Move), hat.AccessoryObjectType);
            Assert.Equal(3, hat.Index);
            Assert.Equal("Display hat", hat.DisplayName);
            Assert.Equal("Models/hat", hat.ModelPath);
            // A type name that cannot be resolved gives a null AccessoryObjectType rather than a
            // failed load.
            Assert.Null(accessories["belt"].Value.AccessoryObjectType);
            Assert.Null(accessories["missing"]);
        }

        [Fact]
        public void LoadsPackedSpritesWithTheirAtlas()
        {
            // The atlas is 4x2 pixels of 4 bytes each in Color format, 32 bytes in all.
            byte[] pixels = Host.RandomBytes(4 * 2 * 4, 1);
            // The sprite reader is listed first and reads the payload. The texture reader, named
            // with its XNA 4.0 assembly, is second and reads the atlas that follows the sprites.
            PackedSpritesTexture packed = Host.Load<PackedSpritesTexture>(writer =>
            {
                // Each sprite is a name, four ints for the packed rectangle (X, Y, width, height)
                // and a flag. Only when the flag is true do four more ints follow for the original
                // rectangle.
                writer.Write(2);
                writer.Write("framed");
                foreach (int value in new[] { 1, 2, 3, 4 })
                    writer.Write(value);
                writer.Write(true);
                foreach (int value in new[] { 5, 6, 7, 8 })
                    writer.Write(value);
                writer.Write("plain");
                foreach (int value in new[] { 0, 0, 4, 2 })
                    writer.Write(value);
                writer.Write(false);

                // The atlas comes in the usual Texture2D layout: surface format, width, height,
                // level count, then the byte size and bytes of its single level.
                writer.Write((int)SurfaceFormat.Color);
                writer.Write(4);
                writer.Write(2);
                writer.Write(1);
                writer.Write(pixels.Length);
                writer.Write(pixels);
            }, "AAW2Pipeline.PackedSprites.PackedSpriteReader, AAW2Pipeline",
               "Microsoft.Xna.Framework.Content.Texture2DReader, Microsoft.Xna.Framework.Graphics, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553");

            List<PackedSprite> sprites = packed.Sprites;
            Assert.Equal(new[] { "framed", "plain" }, sprites.ConvertAll(sprite => sprite.Name));
            Assert.Equal(new Rectangle(1, 2, 3, 4), sprites[0].PackedFrame);
            Assert.Equal(new Rectangle(5, 6, 7, 8), sprites[0].OriginalFrame);
            Assert.Equal(new Rectangle(0, 0, 4, 2), sprites[1].PackedFrame);
            // A false flag leaves OriginalFrame null.
            Assert.Null(sprites[1].OriginalFrame);
            Texture2D atlas = packed.TextureAtlas;
            Assert.Equal((4, 2), (atlas.Width, atlas.Height));
            byte[] data = new byte[pixels.Length];
            atlas.GetData(data);
            Assert.Equal(pixels, data);

            // Dispose empties the same Sprites list fetched earlier and disposes the atlas
            // texture.
            packed.Dispose();
            Assert.Empty(sprites);
            Assert.True(atlas.IsDisposed);
        }
    }
}

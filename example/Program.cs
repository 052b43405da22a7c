/*
 * Runs a MonoGame game that takes a content folder and asset names from the command line.
 * LoadContent handles the assets in order. Names ending in .dds are read from disk with DXTIO into
 * the texture field and written back beside the source. Every other name goes through the
 * ContentManager, and Print picks what to report by the runtime type it gets back. A loaded video
 * gets a player whose end exits the game, and a packed sprite atlas replaces the texture field.
 * Update and Draw then advance that player and draw its frame next to the texture; with no player,
 * the game exits after its first Draw.
 */
using System;
using System.IO;
using AAW2Pipeline.Accessories;
using AAW2Pipeline.Moves;
using AAW2Pipeline.PackedSprites;
using AlreLin.DXTLib;
using AlreLin.Video;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Example
{
    /// <summary>
    /// Loads the assets named on the command line with the three libraries, prints what they hold,
    /// plays a video and draws the last texture loaded.
    /// </summary>
    public class ExampleGame : Game
    {
        /// <summary>
        /// All command-line arguments after the first, relative to the content folder; an empty
        /// array makes LoadContent load nothing.
        /// </summary>
        private readonly string[] assets;
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Set only when a DDVideo loads. While it stays null, nothing advances in Update and Draw
        /// exits the game.
        /// </summary>
        private DDVideoPlayer player;
        /// <summary>
        /// Holds whichever texture CopyDXT or a PackedSpritesTexture set last; only that one is
        /// drawn.
        /// </summary>
        private Texture2D texture;

        public ExampleGame(string contentFolder, string[] assets)
        {
            // The manager registers itself with the game when constructed, so the instance need
            // not be kept; without it the game would have no GraphicsDevice.
            new GraphicsDeviceManager(this);
            // Made absolute, so the Path.Combine in CopyDXT yields full paths for both the source
            // file and its copy.
            Content.RootDirectory = Path.GetFullPath(contentFolder);
            this.assets = assets;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            foreach (string asset in assets)
            {
                // Each asset is tried on its own: a failure prints the asset name with the
                // message, and the loop goes on with the next asset.
                try
                {
                    // Only the exact lowercase suffix takes the DDS path; a name such as "a.DDS"
                    // goes to the ContentManager instead.
                    if (asset.EndsWith(".dds"))
                        CopyDXT(asset);
                    else
                        Print(asset, Content.Load<object>(asset));
                }
                catch (Exception e)
                {
                    Console.WriteLine(asset + ": " + e.Message);
                }
            }
        }

        private void CopyDXT(string asset)
        {
            // The asset name keeps its extension here because the file is opened directly, not
            // through the ContentManager.
            string path = Path.Combine(Content.RootDirectory, asset);
            using (FileStream stream = File.OpenRead(path))
                DXTIO.LoadDXT(stream, GraphicsDevice, out texture);
            Console.WriteLine($"{asset}: {texture.Format}, {texture.Width}x{texture.Height}, {texture.LevelCount} levels");

            // Cuts the four-character ".dds" suffix, so Content/a.dds is copied to
            // Content/a.copy.dds; loading that copy later would write a.copy.copy.dds. File.Create
            // replaces an existing copy.
            string copy = path.Substring(0, path.Length - ".dds".Length) + ".copy.dds";
            using (FileStream stream = File.Create(copy))
                DXTIO.WriteDXT(stream, texture);
            Console.WriteLine("written: " + copy);
        }

        private void Print(string asset, object content)
        {
            // Matches on the runtime type of the loaded object; content of any other type is
            // ignored without a message.
            switch (content)
            {
                case DDVideo video:
                    Console.WriteLine($"{asset}: {video.FrameCount} frames, {video.Width}x{video.Height}, {video.FrameRate} fps, {video.Runtime}");
                    player = new DDVideoPlayer(video);
                    // The handler ignores the video it is passed. Exiting ends Run in Main once
                    // playback finishes.
                    player.VideoEnded += ended => Exit();
                    player.Play();
                    break;
                case MovesReadOnlyCollection moves:
                    foreach (Move move in moves)
                        Console.WriteLine($"{asset}: move {move.ID} \"{move.DisplayName}\", {move.Category}, {move.BodyPart}, ends at frame {move.AnimationOverFrame}");
                    break;
                case AccessoriesReadOnlyCollection accessories:
                    foreach (AttachmentDescription accessory in accessories)
                        Console.WriteLine($"{asset}: accessory {accessory.ID} \"{accessory.DisplayName}\", {accessory.AccessoryObjectType}, index {accessory.Index}, {accessory.ModelPath}");
                    break;
                case PackedSpritesTexture packed:
                    foreach (PackedSprite sprite in packed.Sprites)
                        Console.WriteLine($"{asset}: sprite {sprite.Name} at {sprite.PackedFrame}, original {sprite.OriginalFrame}");
                    // Replaces any texture loaded before, so only the last atlas or DDS texture is
                    // drawn.
                    texture = packed.TextureAtlas;
                    Console.WriteLine($"{asset}: atlas {texture.Width}x{texture.Height}");
                    break;
            }
        }

        protected override void Update(GameTime gameTime)
        {
            player?.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();
            // The video frame is drawn at the top-left corner and the texture from mid-width; they
            // overlap when the frame is wider than half the viewport.
            if (player != null)
                spriteBatch.Draw(player.GetCurrentFrame(), Vector2.Zero, Color.White);
            if (texture != null)
                spriteBatch.Draw(texture, new Vector2(GraphicsDevice.Viewport.Width / 2, 0), Color.White);
            spriteBatch.End();
            base.Draw(gameTime);

            // With no video there is nothing to wait for, so the texture shows for one frame and
            // the game exits. With a video, the VideoEnded handler exits instead.
            if (player == null)
                Exit();
        }

        public static void Main(string[] args)
        {
            // The first argument is the content folder; given alone, no assets load and the game
            // exits after one Draw.
            if (args.Length == 0)
            {
                Console.WriteLine("usage: dotnet run --project example -- <content folder> <asset>...");
                return;
            }
            // The range args[1..] copies the remaining arguments into a new array; the using
            // statement disposes the game after Run returns.
            using (ExampleGame game = new ExampleGame(args[0], args[1..]))
                game.Run();
        }
    }
}

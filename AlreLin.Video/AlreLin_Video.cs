/*
 * Loads a video stored as DXT-compressed frames from an XNA content stream into GPU textures, and
 * plays it back by advancing a frame index on game time. DDVReader passes the ContentReader to
 * DDVideo.Read, which reads a header and then creates one texture per frame. DDVideoPlayer wraps a
 * DDVideo: Play sets it playing, Update must be called every tick to advance CurrentFrame, and
 * GetCurrentFrame returns the texture to draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace AlreLin.Video
{
    public class DDVideo : IDisposable
    {
        public int FrameCount { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public TimeSpan Runtime { get; private set; }
        public double FrameRate { get; private set; }

        public List<Texture2D> FrameBuffer { get; private set; }

        internal DDVideo(int frameCount, int width, int height, TimeSpan runtime, List<Texture2D> frames)
        {
            FrameCount = frameCount;
            Width = width;
            Height = height;
            Runtime = runtime;
            // Frames per second over the whole runtime; for example, 240 frames over 10000 ms
            // gives 24.0.
            FrameRate = FrameCount / Runtime.TotalSeconds;
            FrameBuffer = frames;
            GC.Collect();
        }

        internal static DDVideo Read(ContentReader input)
        {
            //Get resource managers
            GraphicsDevice device = ((IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;

            //Read header file
            int framecount = input.ReadInt32();
            int width = input.ReadInt32();
            int height = input.ReadInt32();
            // Header fields must be read in this order: frame count, width, height, runtime in
            // milliseconds as a double, then the byte size shared by every frame.
            double runtimeInMilliseconds = input.ReadDouble();
            int bytesPerFrame = input.ReadInt32();

            //Read textures
            Dictionary<int, Texture2D> FrameBuffer = new Dictionary<int, Texture2D>();

            Stopwatch sw = new Stopwatch();
            sw.Start();

            for (int i = 0; i < framecount; i++)
            {
                // DXT1 uses 4 bits per pixel and DXT5 uses 8, so a payload smaller than the pixel
                // count means DXT1; for 256x256 (65536 pixels), 32768 bytes picks Dxt1 and 65536
                // picks Dxt5.
                Texture2D frame = new Texture2D(device, width, height, false, (bytesPerFrame < width * height) ? SurfaceFormat.Dxt1 : SurfaceFormat.Dxt5);

                // Frames follow the header back to back as fixed blocks of bytesPerFrame bytes.
                byte[] data = input.ReadBytes(bytesPerFrame);

                frame.SetData(data);

                FrameBuffer.Add(i, frame);
                data = null;
                GC.Collect();
            }

            input.Dispose();

            sw.Stop();

            // Frames were added under keys 0 to framecount-1, so list position matches frame
            // index.
            return new DDVideo(FrameBuffer.Count, width, height, TimeSpan.FromMilliseconds(runtimeInMilliseconds), FrameBuffer.Values.ToList());
        }

        public void Dispose()
        {
            // Textures are disposed before the reference is cleared, which makes a second Dispose
            // call do nothing.
            if (FrameBuffer != null)
            {
                for(int i = 0; i < FrameBuffer.Count; i++)
                {
                    FrameBuffer[i].Dispose();
                }
            }
            FrameBuffer = null;
        }
    }

    public class DDVideoPlayer : IDisposable
    {
        /// <summary>
        /// Total game seconds at the last frame advance; zero means no tick has been timed yet.
        /// </summary>
        double lastFrameTime;

        /// <summary>
        /// Occures when the video is played till the end.
        /// Does not occure when a Loop started.
        /// </summary>
        public event DDVideoAction VideoEnded;

        public DDVideo Video { get; set; }
        public int CurrentFrame { get; private set; }
        public TimeSpan CurrentPosition { get; private set; }

        public bool Loop { get; set; }
        public bool IsPlaying { get; private set; }

        public DDVideoPlayer(DDVideo video)
        {
            Video = video;
        }

        public void Update(GameTime gameTime)
        {
            if (!IsPlaying)
                return;

            // Anchors timing on the first tick after start, so the first frame lasts a full frame
            // length.
            if(lastFrameTime == 0)
            {
                lastFrameTime = gameTime.TotalGameTime.TotalSeconds;
            }

            // At 24 fps this is about 0.0417 seconds.
            double framelapse = (1.0 / Video.FrameRate);

            // At most one frame advances per Update; the anchor resets to the current time rather
            // than adding framelapse.
            if (gameTime.TotalGameTime.TotalSeconds - lastFrameTime >= framelapse)
            {
                lastFrameTime = gameTime.TotalGameTime.TotalSeconds;

                CurrentFrame++;
                CurrentPosition += TimeSpan.FromSeconds(framelapse);

                // Playback ends once the index reaches the last frame, which then stays current;
                // a loop wraps only after the last frame has been shown for its frame length.
                if (CurrentFrame >= Video.FrameCount - (Loop ? 0 : 1))
                {
                    if (Loop)
                    {
                        CurrentFrame = 0;
                        CurrentPosition = TimeSpan.Zero;
                    }
                    else
                    {
                        // Clamps so GetCurrentFrame keeps returning the last frame after playback
                        // ends.
                        CurrentFrame = Video.FrameCount - 1;
                        IsPlaying = false;
                        VideoEnded?.Invoke(Video);
                    }
                }
            }
        }

        public void Play()
        {
            IsPlaying = true;
        }

        public void Pause()
        {
            IsPlaying = false;
        }

        public void Stop()
        {
            IsPlaying = false;
            CurrentFrame = 0;
            CurrentPosition = TimeSpan.Zero;
        }

        /// <summary>
        /// Rewinds without changing IsPlaying, so a playing video keeps playing from frame zero.
        /// </summary>
        public void Restart()
        {
            CurrentFrame = 0;
            CurrentPosition = TimeSpan.Zero;
        }

        public Texture2D GetCurrentFrame()
        {
            // Update keeps CurrentFrame between 0 and FrameCount-1, so this index stays in range.
            return Video.FrameBuffer[CurrentFrame];
        }

        public void Dispose()
        {
            // The player owns its video, so disposing the player also releases the video's frame
            // textures.
            if(Video != null)
            {
                Video.Dispose();
            }

            Video = null;
        }

        public delegate void DDVideoAction(DDVideo video);
    }
}

namespace AlreLin.Video.Pipeline
{
    /// <summary>
    /// Ignores existingInstance and always builds a new DDVideo from the stream.
    /// </summary>
    class DDVReader : ContentTypeReader<DDVideo>
    {
        protected override DDVideo Read(ContentReader input, DDVideo existingInstance)
        {
            return DDVideo.Read(input);
        }
    }
}

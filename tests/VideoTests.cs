/*
 * Checks DDVideo loading and DDVideoPlayer timing with videos written by hand through Host.Load.
 * LoadVideo writes the frame count, width, height, runtime in milliseconds, a single frame size
 * and then the frames. The theory checks which texture format that size selects. The fact drives a
 * player with made-up GameTime totals through play, pause, restart, stop, looping and the end of
 * playback.
 */
using System;
using System.Collections.Generic;
using AlreLin.Video;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests
{
    public class VideoTests
    {
        const string Reader = "AlreLin.Video.Pipeline.DDVReader, AlreLin.Video";
        const int Width = 8, Height = 4;

        /// <summary>
        /// Only the first frame's length is written, so every frame must have that same length.
        /// </summary>
        static DDVideo LoadVideo(byte[][] frames, double runtimeInMilliseconds)
        {
            return Host.Load<DDVideo>(writer =>
            {
                writer.Write(frames.Length);
                writer.Write(Width);
                writer.Write(Height);
                writer.Write(runtimeInMilliseconds);
                writer.Write(frames[0].Length);
                foreach (byte[] frame in frames)
                    writer.Write(frame);
            }, Reader);
        }

        static byte[][] Frames(int count, int size)
        {
            byte[][] frames = new byte[count][];
            for (int i = 0; i < count; i++)
                frames[i] = Host.RandomBytes(size, i);
            return frames;
        }

        /// <summary>
        /// An 8x4 frame is 2x1 DXT blocks. Sixteen bytes, half a byte per pixel, fit DXT1 at 8
        /// bytes a block; 32 bytes, one per pixel, fit DXT5 at 16 a block.
        /// </summary>
        [Theory]
        [InlineData(Width * Height / 2, SurfaceFormat.Dxt1)]
        [InlineData(Width * Height, SurfaceFormat.Dxt5)]
        public void LoadsFramesInTheFormatTheirSizeGives(int frameSize, SurfaceFormat format)
        {
            byte[][] frames = Frames(3, frameSize);

            DDVideo video = LoadVideo(frames, 1500);

            Assert.Equal(3, video.FrameCount);
            Assert.Equal(Width, video.Width);
            Assert.Equal(Height, video.Height);
            Assert.Equal(TimeSpan.FromMilliseconds(1500), video.Runtime);
            // The frame rate is the frame count over the runtime: 3 frames / 1.5 s = 2.0.
            Assert.Equal(2.0, video.FrameRate);
            for (int i = 0; i < frames.Length; i++)
            {
                Assert.Equal(format, video.FrameBuffer[i].Format);
                byte[] data = new byte[frameSize];
                video.FrameBuffer[i].GetData(data);
                Assert.Equal(frames[i], data);
            }
        }

        [Fact]
        public void PlayerStepsOneFrameEachFrameLengthLoopsAndEndsOnce()
        {
            // Four frames over two seconds: one frame each half second.
            DDVideo video = LoadVideo(Frames(4, Width * Height), 2000);
            List<Texture2D> frames = video.FrameBuffer;
            DDVideoPlayer player = new DDVideoPlayer(video);
            List<DDVideo> ended = new List<DDVideo>();
            player.VideoEnded += ended.Add;
            // Only the total game time is set and the elapsed time stays zero, so the player must
            // measure steps against the totals it has seen.
            void At(double seconds) => player.Update(new GameTime(TimeSpan.FromSeconds(seconds), TimeSpan.Zero));

            // An Update before Play changes nothing.
            At(1.0);
            Assert.False(player.IsPlaying);
            player.Play();
            // The first Update after Play, at 1.0, starts the clock. At 1.4 less than half a
            // second has passed, so the frame stays 0, and 1.5 reaches the next step.
            At(1.0);
            At(1.4);
            Assert.Equal(0, player.CurrentFrame);
            At(1.5);
            Assert.Equal(1, player.CurrentFrame);
            Assert.Equal(TimeSpan.FromSeconds(0.5), player.CurrentPosition);
            Assert.Same(frames[1], player.GetCurrentFrame());

            // A paused Update does not step. After Play, the Update at 3.0 advances only one
            // frame, though 1.5 s have passed since the last step.
            player.Pause();
            At(3.0);
            Assert.Equal(1, player.CurrentFrame);
            player.Play();
            At(3.0);
            Assert.Equal(2, player.CurrentFrame);

            // Restart goes back to frame 0 and keeps playing; Stop also goes back to frame 0 and
            // position zero, but stops playback.
            player.Restart();
            Assert.True(player.IsPlaying);
            Assert.Equal(0, player.CurrentFrame);
            Assert.Equal(TimeSpan.Zero, player.CurrentPosition);
            At(3.5);
            player.Stop();
            Assert.False(player.IsPlaying);
            Assert.Equal(0, player.CurrentFrame);
            Assert.Equal(TimeSpan.Zero, player.CurrentPosition);

            // With Loop set, three half-second steps reach the last frame, and the next step wraps
            // to frame 0 and position zero while playing on.
            player.Loop = true;
            player.Play();
            At(4.0);
            At(4.5);
            At(5.0);
            Assert.Same(frames[3], player.GetCurrentFrame());
            At(5.5);
            Assert.Equal(0, player.CurrentFrame);
            Assert.Equal(TimeSpan.Zero, player.CurrentPosition);
            Assert.True(player.IsPlaying);

            // Without Loop, reaching the last frame stops playback there. The Update at 7.5 must
            // not raise VideoEnded a second time.
            player.Loop = false;
            At(6.0);
            At(6.5);
            At(7.0);
            Assert.Equal(3, player.CurrentFrame);
            Assert.False(player.IsPlaying);
            At(7.5);
            Assert.Equal(new[] { video }, ended);

            // Disposing the player disposes every frame texture and sets the video's FrameBuffer
            // to null.
            player.Dispose();
            Assert.All(frames, frame => Assert.True(frame.IsDisposed));
            Assert.Null(video.FrameBuffer);
        }
    }
}

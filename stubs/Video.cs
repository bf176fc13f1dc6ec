// A plain stand-in for XNA's video playback, which MonoGame DesktopGL lacks (its Video and
// VideoPlayer throw NotImplementedException). Compiled into the game's assembly, these types take
// the place of MonoGame's same-named ones (the compiler prefers a type of the compilation; warning
// CS0436). Only the members the game calls are here. The splash video's content file
// (Content/HS_Splash.xnb, written by content/gen_video.py) names VideoReader below and holds the
// video's file name, duration and frame size; VideoPlayer "plays" it for that long, and its frame
// is blank (black).
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Video
    {
        internal Video(string fileName, TimeSpan duration, int width, int height, GraphicsDevice device)
        {
            FileName = fileName;
            Duration = duration;
            Width = width;
            Height = height;
            GraphicsDevice = device;
        }

        public string FileName { get; private set; }
        public TimeSpan Duration { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        internal GraphicsDevice GraphicsDevice { get; private set; }
    }

    public sealed class VideoPlayer : IDisposable
    {
        private readonly Stopwatch clock = new Stopwatch();
        private Video video;
        private bool playing;
        private Texture2D frame;

        public bool IsLooped { get; set; }

        /// <summary>Playing from Play until the video's duration has passed (never, when looped)
        /// or Stop is called; Stopped otherwise.</summary>
        public MediaState State
        {
            get
            {
                if (playing && !IsLooped && clock.Elapsed >= video.Duration)
                    Stop();
                return playing ? MediaState.Playing : MediaState.Stopped;
            }
        }

        public void Play(Video video)
        {
            if (video == null)
                throw new ArgumentNullException("video");
            this.video = video;
            playing = true;
            clock.Restart();
        }

        public void Stop()
        {
            playing = false;
            clock.Stop();
        }

        /// <summary>A black frame of the video's size.</summary>
        public Texture2D GetTexture()
        {
            if (video == null)
                throw new InvalidOperationException("No video has been played.");
            if (frame == null || frame.Width != video.Width || frame.Height != video.Height)
            {
                if (frame != null)
                    frame.Dispose();
                frame = new Texture2D(video.GraphicsDevice, video.Width, video.Height);
                Color[] black = new Color[video.Width * video.Height];
                for (int i = 0; i < black.Length; i++)
                    black[i] = Color.Black;
                frame.SetData(black);
            }
            return frame;
        }

        public void Dispose()
        {
            Stop();
            if (frame != null)
                frame.Dispose();
            frame = null;
        }
    }

    /// <summary>Reads the video stand-in's content file: string file name, Int32 duration in
    /// milliseconds, Int32 width, Int32 height.</summary>
    public sealed class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            string fileName = input.ReadString();
            int milliseconds = input.ReadInt32();
            int width = input.ReadInt32();
            int height = input.ReadInt32();
            IGraphicsDeviceService graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            return new Video(fileName, TimeSpan.FromMilliseconds(milliseconds), width, height, graphics.GraphicsDevice);
        }
    }
}

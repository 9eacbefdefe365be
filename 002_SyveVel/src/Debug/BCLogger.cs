/*
 * Singleton that collects on-screen log text in four severity channels and draws it each frame,
 * alongside FPS, vertex and face totals and named timers. init must run before anything is drawn,
 * since flush does nothing while fontDrawer is null. Callers queue lines through the BCLogType
 * channels during a frame, then flush draws error, warning, debug and message in that order inside
 * one SpriteBatch pass and resets currentLine to zero.
 */
using System.Collections.Generic;
using SyveVel.Util;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace SyveVel.Debug
{
    public class BCLogger
    {
        public static BCLogger instance=new BCLogger();
        
        public int currentLine=0;

        public int lineHeight = 20;

        /// <summary>
        /// The initializer value is overwritten to 52 by the constructor.
        /// </summary>
        public int lineMargin = 10;

        private int frames=0;

        private float elapsedTime=0;

        private float FPS=0;

        private int faces = 0;

        private int vertices = 0;

        Dictionary<string, BCTimeCounter> counters = new Dictionary<string, BCTimeCounter>();

        public SpriteBatch fontDrawer;

        public SpriteFont font;

        public BCLogType error;

        public BCLogType warning;

        public BCLogType debug;

        public BCLogType message;

        public void toggleCounter(string name)
        {
            if(!counters.ContainsKey(name))
            {
                // A counter is created on first use and then toggled straight away.
                counters.Add(name, new BCTimeCounter(name));
            }
            BCTimeCounter counter = BCGeneralUtil.getValues<BCTimeCounter>(counters, name);
            counter.toggle();
        }

        public void printCounters()
        {
            foreach (BCTimeCounter counter in counters.Values)
                counter.print();
        }

        /// <summary>
        /// Private constructor, so the static instance field is the only logger.
        /// </summary>
        private BCLogger()
        {
            lineMargin = 52;
            error = new BCLogType(this, Color.Red, "Error: ", 40, 40);
            warning = new BCLogType(this, Color.Orange, "Warning: ",  40, 40);
            debug = new BCLogType(this, Color.Blue, "Debug: ",  40, 40);
            message = new BCLogType(this, Color.Black, "Message: ",  40, 40);

        }

        public void init(GraphicsDevice device, ContentManager content)
        {
            fontDrawer = new SpriteBatch(device);
            // This overload loads its font from the content pipeline; the other takes a font
            // already loaded.
            font = content.Load<SpriteFont>("Content/Arial 14");
        }

        public void init(GraphicsDevice device, ContentManager content, SpriteFont font)
        {
            fontDrawer = new SpriteBatch(device);
            this.font = font;
        }

        public void printFPS(GameTime gameTime)
        {
            // Adds only the millisecond component of the frame time. At 16 ms per frame,
            // elapsedTime passes 1000 after 63 frames, so FPS becomes 63; the shown value changes
            // about once a second but is printed on every call.
            elapsedTime += gameTime.ElapsedGameTime.Milliseconds;
            frames++;
            if (elapsedTime > 1000)
            {
                FPS = frames;
                frames = 0;
                elapsedTime = 0;
            }
            message.printlnd("FPS: " + FPS);
        }

        public void opVertices(int vertices)
        {
            // Vertex and face totals only accumulate here and are never reset, so printStats shows
            // running sums.
            this.vertices += vertices;
        }

        public void opFaces(int faces)
        {
            this.faces += faces;
        }

        public void printStats()
        {
            message.printlnd("Vertices: "+ vertices);
            message.printlnd("Faces: " + faces);
        }

        public void flush()
        {
            if (fontDrawer != null)
            {
                fontDrawer.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
                error.flush();
                warning.flush();
                debug.flush();
                message.flush();
                currentLine = 0;
                fontDrawer.End();
            }
        }
    }
}

/*
 * Buffers debug text for on-screen drawing in two bounded arrays. Lines given to printlnf also go
 * to Trace and stay for every later flush, while lines given to printlnd are shown once, because
 * flush resets their count. flush draws the kept lines, skips one line, then draws the one-shot
 * lines, advancing the owning BCLogger's currentLine so several log types stack down the screen.
 */
using System.Diagnostics;
using SyveVel.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Debug
{
    /// <summary>
    /// Responsible for doing logging and tracing.
    /// </summary>
    public class BCLogType
    {
        private readonly BCLogger container;
        public Color color;

        private readonly string prefix;

        private readonly string[] fixedEntries;
        private readonly string[] dynamicEntries;
        /// <summary>
        /// Each count is both the number of filled slots and the next slot to write; posFixed is
        /// never reset, so once fixedSize lines are stored, later printlnf text reaches only Trace.
        /// </summary>
        private int posFixed;
        private int posDynamic;

        public BCLogType(BCLogger container, Color color, string prefix, int fixedSize, int dynamicSize)
        {
            this.container = container;
            this.color = color;
            this.prefix = prefix;

            this.fixedEntries = new string[fixedSize];
            this.dynamicEntries = new string[dynamicSize];
        }


        public void printlnf(string data)
        {
            Trace.WriteLine(data);
            // A line is stored only while a font drawer exists and the buffer has room; otherwise
            // it is dropped.
            if (this.container.fontDrawer == null || this.posFixed >= this.fixedEntries.Length)
                return;

            this.fixedEntries[this.posFixed] = data;
            this.posFixed++;
        }

        public void printlnd(string data)
        {
            if (this.container.fontDrawer == null || this.posDynamic >= this.dynamicEntries.Length)
                return;

            this.dynamicEntries[this.posDynamic] = data;
            this.posDynamic++;
        }

        public void flush()
        {
            for(int i = 0; i < this.posFixed; i++)
            {
                if (this.container.fontDrawer == null)
                    return;

                this.container.fontDrawer.DrawString(this.container.font,
                        this.prefix + this.fixedEntries[i],
                        new Vector2(this.container.lineMargin, this.container.currentLine * this.container.lineHeight),
                        this.color);
                this.container.currentLine++;
            }

            this.container.currentLine++;

            for (int i = 0; i < this.posDynamic; i++)
            {
                this.container.fontDrawer.DrawString(this.container.font,
                        this.prefix + this.dynamicEntries[i],
                        new Vector2(this.container.lineMargin, this.container.currentLine * this.container.lineHeight),
                        this.color);
                this.container.currentLine++;
            }

            this.posDynamic = 0;
        }
    }
}

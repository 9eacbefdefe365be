/*
 * Turns text into textures through a queue. Callers add requests under a lock, and performJobs
 * later drains the queue in order. For each request it draws the string into an offscreen render
 * target, hands the resulting texture and the caller's extra object to the listener, and then
 * removes the job.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;


namespace SyveVel.Util.Menu.Texture {
    public class BCTextureTextUtil {
        private static SpriteBatch spriteBatch;
        private static Object jobsFlag = new Object();
        private static Object spriteBatchFlag = new Object();

        private class BCTextureJob {
            public BCTextureReadyListener owner;
            public Vector2 size;
            public int alignment;
            public String message;
            public GraphicsDevice device;
            public SpriteFont font;
            public Object extraInfo;

            public BCTextureJob(BCTextureReadyListener owner, Vector2 size, int alignment, String message, GraphicsDevice device, SpriteFont font, Object extraInfo) {
                this.owner = owner;
                this.size = size;
                this.alignment = alignment;
                this.message = message;
                this.device = device;
                this.font = font;
                this.extraInfo = extraInfo;
            }
        };

        /// <summary>
        /// FIFO queue of pending requests; it is guarded by jobsFlag in both createTextureMessage
        /// and performJobs.
        /// </summary>
        private static BCPooledLinkedList<BCTextureJob> jobs = new BCPooledLinkedList<BCTextureJob>();

        public static void createTextureMessage(Vector2 size, int alignment, String message, GraphicsDevice device, SpriteFont font, BCTextureReadyListener owner, Object extraInfo) {
            lock (jobsFlag) {
                jobs.AddLast(new BCTextureJob(owner, size, alignment, message, device, font, extraInfo));
            }
        }

        /// <summary>
        /// The jobs lock is held for the whole drain, including the listener callbacks. Because C#
        /// locks are reentrant, a listener that queues a new job on the same thread has it handled
        /// in this same loop. A job is removed only after its callback returns.
        /// </summary>
        public static void performJobs() {
            lock (jobsFlag) {
                while (jobs.Count() > 0) {
                    LinkedListNode<BCTextureJob> j = jobs.First();
                    Texture2D txtMessage = createTextureMessageImpl(j.Value.size, j.Value.alignment, j.Value.message, j.Value.device, j.Value.font);
                    j.Value.owner.onTextureReady(j.Value.extraInfo, txtMessage);
                    jobs.Remove(j);
                }
            }
        }

        private static Texture2D createTextureMessageImpl(Vector2 size, int alignment, String message, GraphicsDevice device, SpriteFont font) {
            // The current target and depth buffer are saved so they can be restored after drawing;
            // the new ones are sized by truncating size to whole pixels.
            RenderTarget2D prevRenderTarget = (RenderTarget2D)device.GetRenderTarget(0);
            RenderTarget2D renderTarget = new RenderTarget2D(device, (int)size.X, (int)size.Y, 1, SurfaceFormat.Color);

            DepthStencilBuffer prevDepthStencilBuffer = device.DepthStencilBuffer;
            DepthStencilBuffer currDepthStencilBuffer = new DepthStencilBuffer(device, (int)size.X, (int)size.Y, DepthFormat.Depth24Stencil8);

            device.SetRenderTarget(0, renderTarget);
            device.DepthStencilBuffer = currDepthStencilBuffer;
            // Clearing to fully transparent black leaves only the glyphs opaque in the texture.
            device.Clear(new Color(0, 0, 0, 0));

            Vector2 messageSize = font.MeasureString(message);
            Vector2 drawPoint = Vector2.Zero;
            // Alignment 1 centers the text and 2 right-aligns it, while any other value leaves it
            // at the left. Example: a width of 200 and a message of 120 give X=40 when centered
            // and X=80 when right-aligned; text wider than the target gives a negative X.
            if (alignment == 1) {
                drawPoint.X = (size.X - messageSize.X) / 2.0f;
            } else if (alignment == 2) {
                drawPoint.X = (size.X - messageSize.X);
            }

            lock (spriteBatchFlag) {
                // The shared SpriteBatch is created on the first job's device and is reused for
                // every later job.
                if (spriteBatch == null) {
                    spriteBatch = new SpriteBatch(device);
                }
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.SaveState);
                spriteBatch.DrawString(font, message, drawPoint, Color.White);
                spriteBatch.End();
            }

            device.SetRenderTarget(0, prevRenderTarget);
            device.DepthStencilBuffer = prevDepthStencilBuffer;

            // The texture is taken before the render target and its depth buffer are disposed.
            Texture2D txtMessage = renderTarget.GetTexture();
            renderTarget.Dispose();
            currDepthStencilBuffer.Dispose();
            return txtMessage;
        }


    }
}

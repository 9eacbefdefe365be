/*
 * Coordinates frames between a render side, an update side and the code that starts frames.
 * globalStartFrame sets both start events, and each side waits on its start event, does its work,
 * then sets its end event through submitUpdate or submitRender. globalSynchronize waits for both
 * end events, so the calls must follow this order in every frame.
 */
using SyveVel.Common.Threading;

using System.Threading;

namespace Insulin.Scene.Process
{
    public class INSceneSyncManager
    {
        private BCAutoResetEvent renderFrameStart = new BCAutoResetEvent(false);
        private BCAutoResetEvent renderFrameEnd = new BCAutoResetEvent(false);
        private BCAutoResetEvent updateFrameStart = new BCAutoResetEvent(false);
        private BCAutoResetEvent updateFrameEnd = new BCAutoResetEvent(false);

        /// <summary>
        /// Clears all four events so that no leftover signal lets a wait pass early.
        /// </summary>
        public void reset()
        {
            renderFrameStart.Reset();
            renderFrameEnd.Reset();
            updateFrameStart.Reset();
            updateFrameEnd.Reset();
        }

        public void cleanUp()
        {
            renderFrameStart.Close();
            renderFrameEnd.Close();
            updateFrameStart.Close();
            updateFrameEnd.Close();
        }

        public void startUpdateProcessing()
        {
            updateFrameStart.WaitOne();
        }

        public void startRenderProcessing()
        {
            Thread.MemoryBarrier();
            renderFrameStart.WaitOne();
        }

        public void submitUpdate()
        {
            updateFrameEnd.Set();
            Thread.MemoryBarrier();
        }

        public void submitRender()
        {
            renderFrameEnd.Set();
        }

        public void globalStartFrame()
        {
            renderFrameStart.Set();
            updateFrameStart.Set();
        }

        public void globalSynchronize()
        {
            renderFrameEnd.WaitOne();
            updateFrameEnd.WaitOne();
        }
    }
}

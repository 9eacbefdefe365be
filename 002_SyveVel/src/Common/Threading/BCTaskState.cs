using System;

namespace SyveVel.Common.Threading
{
    /// <summary>
    /// One task on a thread's task stack. Progress is in percent of this task; weight is the
    /// task's share of the whole work, so its overall progress runs from the overall progress it
    /// started at up to that plus 100 * weight.
    /// </summary>
    public class BCTaskState
    {
        public string name;
        public float weight;
        private float startOverall;
        private float progress;

        public BCTaskState(string name, float startOverall, float weight)
        {
            this.name = name;
            this.startOverall = startOverall;
            this.weight = weight;
        }

        public float getProgress()
        {
            return progress;
        }

        /// <summary>
        /// Progress stops at 100.
        /// </summary>
        public void addProgress(float dP)
        {
            progress = Math.Min(100, progress + dP);
        }

        public float getOverallProgress()
        {
            return startOverall + progress * weight;
        }
    }
}

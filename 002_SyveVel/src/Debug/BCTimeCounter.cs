/*
 * Times repeated stretches of code with millisecond wall-clock readings and logs a rolling mean
 * with its minimum and maximum. toggle calls must pair up, start then stop, and may repeat within
 * one sample. print closes the sample: it folds the accumulated time into the window totals and
 * zeroes it for the next sample.
 */
using System;

namespace SyveVel.Debug
{
    public class BCTimeCounter
    {
        /// <summary>
        /// Number of print calls in one averaging window; shared by all counters.
        /// </summary>
        public static int restartCount = 100;

        private bool counting = false;
        private double lastTime;
        private double currentAccumulation = 0;
        private double currentMax = double.NegativeInfinity;
        private double currentMin = double.PositiveInfinity;
        private double currentTotal = 0;
        private int currentCount = 0;
        private double lastMean = 0;
        private String name;
        private BCLogger logger;


        public BCTimeCounter(String name)
        {
            this.name = name;
            logger = BCLogger.instance;
        }

        public void toggle()
        {
            if (!counting)
            {
                counting = true;
                // Ticks are 100 ns units, so integer division by 10000 gives whole milliseconds
                // before the value is stored as a double.
                lastTime = DateTime.Now.Ticks/10000;
            }
            else
            {
                counting = false;
                currentAccumulation += DateTime.Now.Ticks/10000 - lastTime;
            }
        }

        public void print()
        {
            currentTotal += currentAccumulation;
            currentCount++;

            if (currentAccumulation > currentMax)
            {
                currentMax = currentAccumulation;
            }

            if (currentAccumulation < currentMin)
            {
                currentMin = currentAccumulation;
            }

            currentAccumulation = 0;

            // The mean is recomputed only once per window, so it logs 0 until the first window
            // ends; e.g. with 100, the 100th print publishes total/100 and clears the window.
            if(currentCount == restartCount){
                lastMean = currentTotal/currentCount;
                currentTotal = 0;
                currentCount = 0;
                currentMax = double.NegativeInfinity;
                currentMin = double.PositiveInfinity;
            }
            logger.message.printlnd(name + ": " + lastMean + "{" + currentMin + "," + currentMax + "}");
        }
    }
}

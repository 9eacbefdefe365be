/*
 * Hierarchical timer for profiling. Each task owns a stopwatch and children created on demand by
 * name, and startChild returns that child already started. Start and Stop can accumulate time over
 * a frame. Advance on a task with no parent folds the elapsed time of it and all its descendants
 * into totals, minimum, maximum and iteration counts, and resets their stopwatches. log prints
 * average, minimum and maximum in seconds to two decimals, indented by depth. It adds an "Unknown"
 * line for parent time not covered by children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVel.Debug;
using System.Diagnostics;

namespace SyveVel.Util.Profiling
{
    public class BCProfiledTask
    {
        private String name;
        private BCProfiledTask parent = null;
        private Stopwatch stopWatch = new Stopwatch();
        private double total = 0;
        private long iterations = 0;
        /// <summary>
        /// min and max start at extreme values, so the first sample replaces both.
        /// </summary>
        double min = long.MaxValue;
        double max = long.MinValue;
        private LinkedListNode<BCProfiledTask> nodeInParent = null;
        private BCPooledLinkedList<BCProfiledTask> childrenList = new BCPooledLinkedList<BCProfiledTask>();
        private Dictionary<string, BCProfiledTask> childrenDictionary = new Dictionary<string,BCProfiledTask>();
        
        public BCProfiledTask(String name)
        {
            this.name = name;
        }

        public string getName()
        {
            return name;
        }

        public BCProfiledTask startChild(String childName)
        {
            // A repeated name reuses the same child. The list keeps creation order for Advance and
            // log.
            if (!childrenDictionary.ContainsKey(childName))
            {
                BCProfiledTask childTask = new BCProfiledTask(childName);
                childrenDictionary.Add(childName, childTask);
                childrenList.AddLast(childTask);
            }
            BCProfiledTask result = BCGeneralUtil.getValues(childrenDictionary, childName);
            result.Start();
            return result;
        }

        public void Start()
        {
            stopWatch.Start();
        }

        public void Stop()
        {
            stopWatch.Stop();
        }

        public void Advance()
        {
            if (parent == null)
            {
                AdvanceImpl();
            }
        }

        private void AdvanceImpl()
        {
            // Reset both zeroes the stopwatch and stops it, so a task still running at Advance is
            // stopped here.
            double elapsed = stopWatch.Elapsed.TotalSeconds;
            stopWatch.Reset();
            total += elapsed;
            if (elapsed > max)
            {
                max = elapsed;
            }
            if (elapsed < min)
            {
                min = elapsed;
            }
            // iterations counts Advance calls. Before the first one, getAverage computes 0/0,
            // which gives NaN for doubles.
            iterations++;
            LinkedListNode<BCProfiledTask> node;
            for ( node = childrenList.First(); node != null; node = node.Next)
            {
                node.Value.AdvanceImpl();
            }
        }

        public double getMax()
        {
            return max;
        }

        public double getMin()
        {
            return min;
        }

        public double getAverage()
        {
            return total / (double)iterations;
        }

        public void log(bool toTrace)
        {
            logImpl("", toTrace);
        }

        private void logImpl(string prefix, bool toTrace)
        {
            String log = 
                prefix + name + " -> Av: " + String.Format("{0:0.00}", getAverage()) + 
                " Min: " + String.Format("{0:0.00}", getMin()) +
                " Max: " + String.Format("{0:0.00}", getMax());
            if (toTrace)
            {
                BCLogger.instance.debug.printlnf(log);
            }
            else
            {
                BCLogger.instance.debug.printlnd(log);
            }

            double avChildren = 0;
            double minChildren = 0;
            double maxChildren = 0;

            // Example: the root logs with "", its children with "|_", and their children with "|
            // |_".
            string childPrefix = prefix.Replace('_', ' ') + "|_";

            LinkedListNode<BCProfiledTask> node;
            for (node = childrenList.First(); node != null; node = node.Next)
            {
                avChildren += node.Value.getAverage();
                minChildren += node.Value.getMin();
                maxChildren += node.Value.getMax();
                node.Value.logImpl(childPrefix, toTrace);
            }
            if (childrenList.Count() > 0)
            {
                // Parent figures minus the sums of the children's figures, reported only when one
                // of them reaches 0.01. Example: parent average 0.50, children 0.20 and 0.25, so
                // Unknown Av 0.05.
                double diffAv = 
                getAverage() - avChildren;
                double diffMin = 
                getMin() - minChildren;
                double diffMax = 
                getMax() - maxChildren;
                if (diffAv >= 0.01 || diffMin >= 0.01 || diffMax >= 0.01)
                {
                    log =
                    childPrefix + "Unknown -> Av: " + 
                    String.Format("{0:0.00}", diffAv) +
                    " Min: " +
                    String.Format("{0:0.00}", diffMin) +
                    " Max: " +
                    String.Format("{0:0.00}", diffMax);
                    if (toTrace)
                    {
                        BCLogger.instance.debug.printlnf(log);
                    }
                    else
                    {
                        BCLogger.instance.debug.printlnd(log);
                    }
                }  
            }
        }
    }
}

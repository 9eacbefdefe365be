/*
 * Keeps a stack of nested task states for each thread so that progress can be reported while work
 * runs. The worker calls addTask and removeCurrentTask around each step and addCurrentProgress
 * inside it, always on its own thread. Other threads read the top state of a given thread through
 * the get methods. A child's weight is its parent's weight times its own, so finishing a child
 * advances the parent by the child's share.
 */
using System.Collections.Generic;
using System.Threading;

namespace SyveVel.Common.Threading
{
    public class BCTaskStateManager
    {
        private static Dictionary<Thread, Stack<BCTaskState>> taskStacks = new Dictionary<Thread, Stack<BCTaskState>>();

        public static void getOverallProgress(Thread thread, out bool found, out float progress)
        {
            Stack<BCTaskState> taskStack;
            if (taskStacks.TryGetValue(thread, out taskStack) && taskStack.Count > 0)
            {
                progress = taskStack.Peek().getOverallProgress();
                found = true;
                return;
            }
            // With no stack, or an empty one, the thread is reported as finished (100) with found
            // false, so callers must check found.
            progress = 100;
            found = false;
        }

        public static void getCurrentProgress(Thread thread, out bool found, out float progress)
        {
            Stack<BCTaskState> taskStack;
            if (taskStacks.TryGetValue(thread, out taskStack) && taskStack.Count > 0)
            {
                progress = taskStack.Peek().getProgress();
                found = true;
                return;
            }
            progress = 100;
            found = false;
        }

        public static string getCurrentTaskName(Thread thread)
        {
            Stack<BCTaskState> taskStack;
            if (taskStacks.TryGetValue(thread, out taskStack) && taskStack.Count > 0)
            {
                return taskStack.Peek().name;
            }
            return null;
        }

        public static bool addCurrentProgress(float dP)
        {
            Stack<BCTaskState> taskStack;
            if (taskStacks.TryGetValue(Thread.CurrentThread, out taskStack) && taskStack.Count > 0)
            {
                taskStack.Peek().addProgress(dP);
                return true;
            }
            return false;
        }

        public static void addTask(string name, float weight)
        {
            Stack<BCTaskState> taskStack;
            if (!taskStacks.TryGetValue(Thread.CurrentThread, out taskStack))
            {
                taskStack = new Stack<BCTaskState>();
                taskStacks.Add(Thread.CurrentThread, taskStack);
            }
            float overall = 0;
            float totalWeight = 1;
            if (taskStack.Count > 0)
            {
                // A child starts at its parent's overall progress. A root task starts at 0 with
                // parent weight 1, so its weight is just the given weight.
                overall = taskStack.Peek().getOverallProgress();
                totalWeight = taskStack.Peek().weight;
            }
            taskStack.Push(new BCTaskState(name, overall, totalWeight * weight));
        }

        public static void removeCurrentTask()
        {
            Stack<BCTaskState> taskStack;
            if (taskStacks.TryGetValue(Thread.CurrentThread, out taskStack) && taskStack.Count > 0)
            {
                // Popping returns the finished task's absolute weight. If a parent remains, it
                // gains 100 * weight / parentWeight: for example, a child of weight 0.25 under a
                // parent of weight 0.5 adds 50.
                float weight = taskStack.Pop().weight;
                if (taskStack.Count > 0)
                    taskStack.Peek().addProgress(100 * weight / taskStack.Peek().weight);
            }
        }
    }
}

/*
 * Times nested tasks through the shared instance. startTask pushes a task on a stack. With nothing
 * open it reuses or creates a root task by name; otherwise it starts a child of the task on top.
 * stopTask must name the top task. finishTaskCycle and log first stop every open task, then act on
 * the named root.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;

namespace SyveVel.Util.Profiling
{
    public class BCProfiler
    {
		private BCPooledLinkedList<BCProfiledTask> taskStack = new BCPooledLinkedList<BCProfiledTask>();
        private Dictionary<String, BCProfiledTask> parentTasks = new Dictionary<String, BCProfiledTask>();
		
		private BCProfiler(){
		}
		
		public void startTask(bool use, String taskName){
			// A false flag makes the call do nothing, so matching start and stop calls must pass
			// the same flag.
			if (!use) { return; }

            BCProfiledTask toUse = null;
            if (taskStack.Count() > 0)
            {
                toUse = taskStack.Last().Value;
            }

			BCProfiledTask newTask = null;
			if(toUse == null) {
                if (parentTasks.ContainsKey(taskName))
                {
                    newTask = parentTasks.getValues(taskName);
                }
                else
                {
                    newTask = new BCProfiledTask(taskName);
                    parentTasks.Add(taskName, newTask);
                }
				
				// Start is called here only for root tasks; nested ones come from startChild on
				// the enclosing task.
				newTask.Start();
			} else {
				newTask = toUse.startChild(taskName);
			}
			
			taskStack.AddLast(newTask);
		}
		
		public void stopTask(bool use, String taskName){
			if (!use) { return; }
			
			// Starting A, then B, then stopping A throws, because B is on top.
			if (!taskStack.Last().Value.getName().Equals(taskName)){
			    throw new Exception("trying to end task "+taskName+" but task " + taskStack.Last().Value.getName() + "was awaiting termination instead");
			}
			
			taskStack.Last().Value.Stop();
			taskStack.Remove(taskStack.Last());
		}
		
		public void finishTaskCycle(String taskName){
			while(taskStack.Count()!=0){
				stopTask(true,taskStack.Last().Value.getName());
			}
			
			// Advance applies to the root task named taskName, not to the tasks just stopped.
			parentTasks.getValues(taskName).Advance();
		}
		
		public void log(String taskName, bool toTrace){
			while(taskStack.Count()!=0){
				stopTask(true,taskStack.Last().Value.getName());
			}
			BCProfiledTask taskToPrint = parentTasks.getValues(taskName);
			taskToPrint.log(toTrace);
		}
		
		public static BCProfiler instance = new BCProfiler();
    }
}

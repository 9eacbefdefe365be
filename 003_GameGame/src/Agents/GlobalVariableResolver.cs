/*
 * Declares the AI variable resolver class, which holds a single private DeadActionInfo reference.
 */
using Game.Game.Agents.ActionDriven;

namespace Game.Game.Agents {
	namespace UpdateManagers {
		namespace AI {
			namespace Variables
			{
				public class GlobalVariableResolver
				{
					private DeadActionInfo deadActionInfo;
				}
			}
		}
	}
}

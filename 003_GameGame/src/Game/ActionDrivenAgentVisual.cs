/*
 * Declares the action-driven agent visual class, exposing a PlayerWeapon publicly through the
 * field named layers.
 */
namespace Game
{
	namespace Game
	{
		namespace Agents
		{
			namespace ActionDriven
			{
				using GameManagement.ConcreteGameData.Weapons;

				public class ActionDrivenAgentVisual
				{
					public PlayerWeapon layers;
				}
			}
		}
	}
}

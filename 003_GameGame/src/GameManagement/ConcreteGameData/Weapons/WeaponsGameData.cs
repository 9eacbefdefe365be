/*
 * Defines weapon game data as agent game data with a private upgrade flag.
 */
namespace Game.Game.GameManagement.ConcreteGameData.Weapons
{
	public class WeaponsGameData : AgentGameData
	{
		private bool hasUpgrade;
	}
}

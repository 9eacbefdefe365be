/*
 * Turns gamepad input for one player into menu actions. Each update reads the pad state of the
 * selected player once and asks every BCGamePadGesture, in a fixed order, whether it is active;
 * each active gesture is passed with the player index to BCMenuManager.fireGamePadAction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SyveVel.Util.Menu.Control.Input
{
public class BCGamePadMenuInput : BCMenuInput
{

	/// <summary>
	/// Defaults to PlayerIndex.One, the enum's zero value, until setPlayerIndex is called.
	/// </summary>
	private PlayerIndex playerIndex;

	/// <summary>
	/// Receives every fired action; update dereferences it whenever a gesture is active.
	/// </summary>
	private BCMenuManager manager;

	/// <summary>
	/// Creates a new instance
	/// </summary>
	public BCGamePadMenuInput(BCMenuManager manager)
	{
		this.manager = manager;
	}

	public void setPlayerIndex(PlayerIndex playerIndex)
	{
		// Takes effect on the next update, since the pad state is read there.
		this.playerIndex = playerIndex;
	}

	/// <returns> PlayerIndex </returns>
	public PlayerIndex getPlayerIndex()
	{
		return playerIndex;
	}

	public override void update(GameTime gameTime)
	{

	// Read once so all gesture tests below see the same snapshot of the pad.
	GamePadState currentState = GamePad.GetState(playerIndex);

		// Independent ifs rather than else-ifs: several gestures can fire in one update, in the
		// order written here, so the manager may get more than one action per frame.
		if (BCGamePadGesture.UP.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.UP);
		}

		if (BCGamePadGesture.DOWN.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.DOWN);
		}

		if (BCGamePadGesture.LEFT.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.LEFT);
		}

		if (BCGamePadGesture.RIGHT.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.RIGHT);
		}

		// Thumbstick directions are separate gestures from the UP, DOWN, LEFT and RIGHT checks
		// above and from the D-pad checks below, and each is tested and fired on its own.
		if (BCGamePadGesture.LEFT_THUMBSTICK_UP.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.LEFT_THUMBSTICK_UP);
		}

		if (BCGamePadGesture.LEFT_THUMBSTICK_DOWN.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.LEFT_THUMBSTICK_DOWN);
		}

		if (BCGamePadGesture.LEFT_THUMBSTICK_LEFT.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.LEFT_THUMBSTICK_LEFT);
		}
		if (BCGamePadGesture.LEFT_THUMBSTICK_RIGHT.isActive(currentState, playerIndex))
		{
		manager.fireGamePadAction(playerIndex, BCGamePadGesture.LEFT_THUMBSTICK_RIGHT);
		}

		if (BCGamePadGesture.RIGHT_THUMBSTICK_UP.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.RIGHT_THUMBSTICK_UP);
		}

		if (BCGamePadGesture.RIGHT_THUMBSTICK_DOWN.isActive(currentState, playerIndex))
		{
		manager.fireGamePadAction(playerIndex, BCGamePadGesture.RIGHT_THUMBSTICK_DOWN);
		}

	if (BCGamePadGesture.RIGHT_THUMBSTICK_LEFT.isActive(currentState, playerIndex))
	{
		manager.fireGamePadAction(playerIndex, BCGamePadGesture.RIGHT_THUMBSTICK_LEFT);
	}

	 if (BCGamePadGesture.RIGHT_THUMBSTICK_RIGHT.isActive(currentState, playerIndex))
	 {
		manager.fireGamePadAction(playerIndex, BCGamePadGesture.RIGHT_THUMBSTICK_RIGHT);
	 }

		// D-pad directions, then face buttons, shoulders and triggers, then BACK, BIG_BUTTON and
		// START follow the same test-and-fire pattern.
		if (BCGamePadGesture.DPAD_UP.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.DPAD_UP);
		}

		if (BCGamePadGesture.DPAD_DOWN.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.DPAD_DOWN);
		}

		if (BCGamePadGesture.DPAD_LEFT.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.DPAD_LEFT);
		}

		if (BCGamePadGesture.DPAD_RIGHT.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.DPAD_RIGHT);
		}

		if (BCGamePadGesture.A.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.A);
		}

		if (BCGamePadGesture.B.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.B);
		}

		if (BCGamePadGesture.X.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.X);
		}

		if (BCGamePadGesture.Y.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.Y);
		}

		if (BCGamePadGesture.LEFT_SHOULDER.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.LEFT_SHOULDER);
		}

		// Triggers are tested as gestures like the buttons; whatever decides an analog trigger
		// counts as active lies in isActive.
		if (BCGamePadGesture.LEFT_TRIGGER.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.LEFT_TRIGGER);
		}

		if (BCGamePadGesture.RIGHT_SHOULDER.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.RIGHT_SHOULDER);
		}

		if (BCGamePadGesture.RIGHT_TRIGGER.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.RIGHT_TRIGGER);
		}

		// BACK is fired before START, so a manager reacting to both in one update sees BACK first.
		if (BCGamePadGesture.BACK.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.BACK);
		}

		if (BCGamePadGesture.BIG_BUTTON.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.BIG_BUTTON);
		}

		if (BCGamePadGesture.START.isActive(currentState, playerIndex))
		{
			manager.fireGamePadAction(playerIndex, BCGamePadGesture.START);
		}

	}
}

}

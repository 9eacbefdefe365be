/*
 * A queued turn request: its owner and request time in game seconds.
 */
namespace SyveVel.Util
{
public class BCTurn
{
	public double time;
	public BCTurnHolder owner;
}

}

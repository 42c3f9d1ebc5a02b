/*
 * Callback that turns a powerup on or off with one float parameter.
 */
namespace WELDAZO.Runner.Model
{
	public delegate void PowerUpAction(bool activate, float param);
}

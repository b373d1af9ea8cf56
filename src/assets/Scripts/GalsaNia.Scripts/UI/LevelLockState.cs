/*
 * Three lock states: locked, unlockable and unlocked.
 */
namespace GalsaNia.Scripts.UI
{
	public enum LevelLockState
	{
		Locked,
		Unlockable,
		Unlocked
	}
}

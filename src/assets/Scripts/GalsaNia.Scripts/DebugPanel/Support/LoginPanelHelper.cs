/*
 * Login modes, stored as int values 0 to 2.
 */
namespace GalsaNia.Scripts.Debug.Login
{
	public enum LoginType : int
	{
		None = 0,
		Basic = 1,
		Server = 2
	}
}

/*
 * Reply that holds the username and password for a new registration.
 */
namespace GalsaNia.Quatatia.User.DataTransfer
{ 
	public class RegisterActionResponse
	{
		public string Username { get; set; }

		public string Password { get; set; }
	}
}

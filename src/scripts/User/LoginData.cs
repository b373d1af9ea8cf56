/*
 * Immutable set of login credentials plus a flag for vendor backend login; every value is fixed in
 * the constructor.
 */
namespace GalsaNia.Quatatia.User
{
	public class LoginData
    {
        /// <summary>
        /// Standard Login for vendor backend.
        /// </summary>
        public static readonly LoginData DEFAULT_LOGIN = new LoginData("Mit Gerät einloggen", string.Empty, true);
       
		public string Name { get; private set; }
        public string Password { get; private set; }
        public bool IsVendorLogin { get; private set; }
        public string Id { get; private set; }
        public string Identifier { get; private set; }

        public LoginData(string name, string password, bool vendorLogin = false, string id = null, string identifier = null)
        {
            Name = name;
            Password = password;
            IsVendorLogin = vendorLogin;
            Id = id;
            Identifier = identifier;
        }
    }
}

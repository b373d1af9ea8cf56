namespace GalsaNia.Quatatia.User.DataTransfer
{
    /// <summary>
    /// The server's answer to a change of the user name; State "user_exists" when the name is taken.
    /// </summary>
    public class ChangeUserNameResponse
    {
        public bool Success { get; set; }

        public string State { get; set; }

        public string Username { get; set; }
    }
}

using GalsaNia.Core.Application;

namespace GalsaNia.Quatatia.User
{
    /// <summary>
    /// Service holding the logged in user (UserManager).
    /// </summary>
    public interface IUserManager : IInitializable
    {
        IUser User { get; }

        void DeleteUser();
        void ChangeUserName(string newName);
        void GetAllUsers();
    }
}

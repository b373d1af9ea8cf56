/*
 * Holds the outcome of an email change: whether it succeeded and the email address returned with
 * it.
 */
namespace GalsaNia.Quatatia.Modules.Settings.DataTransfer
{
    public class ChangeEmailResponse
    {
        public ChangeEmailResponse()
        {

        }

        public bool Result
        {
            get;
            set;
        }

        public string Email
        {
            get;
            set;
        }
    }
}

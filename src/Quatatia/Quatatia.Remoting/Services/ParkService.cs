/*
 * Client for the "park" service. GetCompleteParkOfUser creates a message, prepares it with the
 * user id as its only parameter and queues it. The park then arrives through the
 * getCompleteParkOfUser call as a GetCompleteParkOfUserResponse.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Core.WebServices.JsonRPC;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.WebServices
{
    public class ParkService : BaseService
    {
        public UpJsonCall<GetCompleteParkOfUserResponse> getCompleteParkOfUser;
        
        public ParkService(IRemoteServices remoting)
            : base(remoting, "park")
        {
            getCompleteParkOfUser = new UpJsonCall<GetCompleteParkOfUserResponse>(this, "getCompleteParkOfUser");
        }

        public void GetCompleteParkOfUser(int userId)
        {
            var message = RemoteServices.CreateMessage();
            getCompleteParkOfUser.PrepareMessage(message, userId);

            RemoteServices.QueueMessage(getCompleteParkOfUser, message);
        }
    }
}

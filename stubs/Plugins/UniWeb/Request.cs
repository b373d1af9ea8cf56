// Stands in for UniWeb's HTTP.Request: the game only resets the cookie container that UniWeb shares
// between all its requests (UniWebMessageQueue, on leaving the game); its own requests go through WWW.
using System.Net;

namespace HTTP
{
    public class Request
    {
        public static CookieContainer cookies = new CookieContainer();
    }
}

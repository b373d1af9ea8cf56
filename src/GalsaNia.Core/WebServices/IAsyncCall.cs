namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// A web service call as the remote services see it: they hand it back the messages it prepared once
    /// they are answered.
    /// </summary>
    public interface IAsyncCall
    {
        void Receive(WebMessage message);
    }
}

using System.Net.Http;
namespace Belvabex.ToolboxTouch.Infrastructure.Http.Client
{
    public interface IHttpClient
    {
        /// <summary>
        /// Gets the HttpClient used to send requests.
        /// </summary>
        /// <param name="forLogin">Whether the HttpClient is for login or not.</param>
        /// <returns></returns>
        HttpClient GetHttpClient(bool forLogin = false);
    }
}

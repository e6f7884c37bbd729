using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Belvabex.ToolboxTouch.Domain.Exceptions;

namespace Belvabex.ToolboxTouch.Domain.Helpers
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// True when the exception, or one of its inner exceptions, means the server could not be
        /// reached: no connection, a failed name lookup or socket, or an HTTP request that got no
        /// response at all. An HTTP error status from a reached server is not counted.
        /// </summary>
        public static bool IsExceptionRelatedToNoInternet(this Exception exception)
        {
            for (var e = exception; e != null; e = e.InnerException)
            {
                if (e is NoInternetConnectionException || e is SocketException)
                    return true;

                if (e is WebException webException && webException.Response == null)
                    return true;

                if (e is HttpRequestException httpException && httpException.StatusCode == null &&
                    (httpException.InnerException == null || httpException.InnerException is SocketException || httpException.InnerException is System.IO.IOException))
                    return true;
            }

            return false;
        }
    }
}

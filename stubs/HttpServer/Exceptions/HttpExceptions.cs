// Stand-in for the host program's API (web server exceptions): a page throws them to end a
// request with their status; the message is sent as the response text.
using System;
using System.Net;

namespace HttpServer.Exceptions
{
    public abstract class HttpException : Exception
    {
        public readonly HttpStatusCode StatusCode;

        protected HttpException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }
    }

    public class BadRequestException : HttpException
    {
        public BadRequestException(string message) : base(HttpStatusCode.BadRequest, message) { }
    }

    public class ForbiddenException : HttpException
    {
        public ForbiddenException(string message) : base(HttpStatusCode.Forbidden, message) { }
    }
}

/*
 * Exception carrying an HTTP status code and body text; the text is kept in ErrorMsg and is not
 * passed to Exception.Message.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System;

namespace Atom.Mvp.WebApi
{
    public class HttpResponseException : Exception
    {
        public HttpResponseException(int statusCode, string msg = null)
        {
            StatusCode = statusCode;
            ErrorMsg = msg;
        }

        public int StatusCode { get; }
        public string ErrorMsg { get; }
    }
}

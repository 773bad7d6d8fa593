/*
 * Action filter that turns an HttpResponseException thrown during the action into a response with
 * its status code, using ErrorMsg as the body.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Atom.Mvp.WebApi
{
    public class HttpResponseExceptionFilter : IActionFilter, IOrderedFilter
    {
        /// <summary>
        /// A high Order makes this one of the innermost action filters.
        /// </summary>
        public int Order => int.MaxValue - 10;

        public void OnActionExecuting(ActionExecutingContext context)
        {
        }

        public void OnActionExecuted(ActionExecutedContext context)
        {
            if (context.Exception is HttpResponseException exception)
            {
                context.Result = new ObjectResult(exception.ErrorMsg)
                {
                    StatusCode = exception.StatusCode
                };
                // Marking the exception handled stops it from propagating further, so the
                // ObjectResult is sent instead.
                context.ExceptionHandled = true;
            }
        }
    }
}

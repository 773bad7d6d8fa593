/*
 * Action filter that checks action arguments against ValidationAttributes and turns any
 * model-state error into an HttpResponseException with status 400 before the action runs.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Net.Http;
using System.ComponentModel.DataAnnotations;

namespace Atom.Mvp.WebApi.Attributes
{
    public class ValidateParametersAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext actionContext)
        {
            if (actionContext.ActionDescriptor != null)
            {
                var parameters = actionContext.ActionDescriptor.Parameters;

                foreach (var param in parameters)
                {
                    var paramVal = new object();

                    // A missing argument leaves paramVal null, so that parameter is skipped.
                    actionContext.ActionArguments.TryGetValue(param.Name, out paramVal);

                    if (paramVal != null)
                    {
                        // Attributes are read from the parameter's type, including inherited ones,
                        // and not from the parameter declaration.
                        var objAttributes = param.ParameterType.GetCustomAttributes(typeof(ValidationAttribute), true);

                        foreach (var attributeVal in objAttributes)
                        {
                            var valAttribute = attributeVal as ValidationAttribute;

                            if (valAttribute != null && !valAttribute.IsValid(paramVal))
                            {
                                actionContext.ModelState.AddModelError(param.Name, valAttribute.FormatErrorMessage(param.Name));
                            }
                        }
                    }
                }
            }
            // Check if model state is valid, if not return bad request, you can send ModelState as response as well
            if (!actionContext.ModelState.IsValid)
            {
                // This also fires for errors added earlier by model binding, because
                // WebApiStartupBase turns off the automatic invalid-model-state response.
                throw new HttpResponseException(StatusCodes.Status400BadRequest, actionContext.ModelState.ToString());
            }
        }
    }
}

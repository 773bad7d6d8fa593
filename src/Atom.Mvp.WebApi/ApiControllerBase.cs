/*
 * Base class for API controllers that share one model object per model type and offer helpers for
 * identifying the caller. The model is resolved once from MvpKernel under the name "Model" in the
 * static constructor. Every instance with the same TModel then returns that object through Mdl.
 * CreateHttpResponseException builds the exception that HttpResponseExceptionFilter can turn into
 * a status-code response.
 */
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Net;

namespace Atom.Mvp.WebApi
{
    [ApiController]
    public class ApiControllerBase<TModel> : ControllerBase
    {
        public ApiControllerBase()
        {
        }
        public TModel Mdl { get => StaticMdl; }

        /// <summary>
        /// This is a static field in a generic class, so there is one value per closed TModel type.
        /// </summary>
        private static readonly TModel StaticMdl;
        
        static ApiControllerBase()
        {
            StaticMdl = MvpKernel.GetInstance().Kernel.Resolve<TModel>("Model");
        }

        protected bool IsLocalCall()
        {
            try
            {
                if (Request?.HttpContext?.Connection == null)
                {
                    // We have no connection context so most likely we are in unit test -> call is from localhost
                    return true;
                }

                var remoteIp = Request.HttpContext.Connection.RemoteIpAddress?.ToString();
                var localIp = Request.HttpContext.Features?.Get<IHttpConnectionFeature>()?.LocalIpAddress?.ToString();

                if (localIp != null && remoteIp != null)
                {
                    return localIp.Equals(remoteIp, StringComparison.InvariantCultureIgnoreCase);
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected string GetClientId()
        {
            try
            {
                if (Request?.HttpContext?.Connection == null)
                {
                    return "localhost";
                }

                return Request.HttpContext.Connection.RemoteIpAddress?.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// This only builds the exception; the caller has to throw it.
        /// </summary>
        protected Exception CreateHttpResponseException(HttpStatusCode code, string message)
        {
            return new HttpResponseException((int)code, message);
        }
    }
}

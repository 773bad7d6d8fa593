/*
 * Extension that adds RateLimitsFixedWindowMiddleware; call it after UseRouting, as
 * WebApiStartupBase does, so endpoint metadata is available.
 */
using Microsoft.AspNetCore.Builder;
using System.Runtime.CompilerServices;

namespace Atom.Mvp.WebApi.RateLimits
{
    public static class RateLimitsFixedWindowMiddlewareExtension
    {
        public static IApplicationBuilder UseRateLimitsFixedWindow(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<RateLimitsFixedWindowMiddleware>();
        }
    }
}

/*
 * Middleware that limits calls to actions marked with RateLimitsFixedWindow, per request path and
 * client address. The attribute is read from the matched endpoint's metadata, so routing must
 * already have run. Requests with no attribute or no usable key pass straight through. Each key's
 * count is stored as JSON in IDistributedCache and rewritten on every allowed call. A blocked call
 * gets 429 and never reaches the rest of the pipeline. Cache errors are swallowed, so a failing
 * cache lets calls through.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Distributed;
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Atom.Mvp.WebApi.RateLimits
{
    public class RateLimitsFixedWindowMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly IDistributedCache _cache;

        public RateLimitsFixedWindowMiddleware(RequestDelegate next, IDistributedCache cache)
        {
            _next = next;
            _cache = cache;
        }

        public async Task InvokeAsync(HttpContext context)
        {
            var endpoint = context.GetEndpoint();
            var decorator = endpoint?.Metadata.GetMetadata<RateLimitsFixedWindow>();

            if (decorator == null)
            {
                await _next.Invoke(context);
                return;
            }

            var key = GetClientKey(context);

            if (key == null)
            {
                await _next.Invoke(context);
                return;
            }

            var clientCounter = await GetClientCounterByKey(key);

            // A call is blocked only while the window since the last allowed call is open and the
            // count has reached MaxRequests. With MaxRequests 1 and TimeWindow 10, a second call 5
            // seconds after the first gets 429.
            if (clientCounter != null && (DateTime.UtcNow < clientCounter.LastCallTimeUtc.AddSeconds(decorator.TimeWindow) && clientCounter.Counter == decorator.MaxRequests))
            {
                context.Response.StatusCode = StatusCodes.Status429TooManyRequests;
                return;
            }

            // Once the window has passed, the stored count no longer applies and the next call
            // starts again from 1.
            if (clientCounter != null && DateTime.UtcNow >= clientCounter.LastCallTimeUtc.AddSeconds(decorator.TimeWindow))
            {
                // If removal fails, SetClientCounterInStorage still finds the old entry and resets
                // a count equal to MaxRequests back to 1.
                try
                {
                    await _cache.RemoveAsync(key);
                }
                catch (Exception)
                {
                }
            }

            // Every allowed call stamps LastCallTimeUtc, so the window is measured from the most
            // recent allowed call.
            await SetClientCounterInStorage(key, decorator.MaxRequests);

            await _next.Invoke(context);
        }

        private async Task SetClientCounterInStorage(string key, int maxLimits)
        {
            var clientCounter = await GetClientCounterByKey(key);

            if (clientCounter != null)
            {
                clientCounter.LastCallTimeUtc = DateTime.UtcNow;

                // The count wraps back to 1 once it reaches the limit and otherwise counts up, for
                // example 1 then 2 with MaxRequests 3.
                if (clientCounter.Counter == maxLimits)
                {
                    clientCounter.Counter = 1;
                }
                else
                {
                    clientCounter.Counter++;
                }
            }
            else
            {
                clientCounter = new RateLimitsClientCounter
                {
                    LastCallTimeUtc = DateTime.UtcNow,
                    Counter = 1
                };
            }

            try
            {
                if (clientCounter != null)
                {
                    var data = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(clientCounter));
                    await _cache.SetAsync(key, data);
                }
            }
            catch (Exception)
            {
            }
        }

        private string GetClientKey(HttpContext context)
        {
            // A null key makes InvokeAsync skip rate limiting for the request.
            if (string.IsNullOrEmpty(context?.Request?.Path.Value) || string.IsNullOrEmpty(context?.Connection?.RemoteIpAddress?.ToString()))
            {
                return null;
            }

            return $"{context.Request.Path}_{context.Connection.RemoteIpAddress}";
        }

        private async Task<RateLimitsClientCounter> GetClientCounterByKey(string key)
        {
            try
            {
                // A missing entry, an unreadable entry and a cache error all return null, which
                // starts the count again at 1.
                var data = await _cache.GetAsync(key);

                if (data == null)
                {
                    return null;
                }

                await using var memStream = new MemoryStream(data);
                return await JsonSerializer.DeserializeAsync<RateLimitsClientCounter>(memStream);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

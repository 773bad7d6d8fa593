/*
 * Per-client call count and last allowed call time, cached as JSON.
 */
using System;

namespace Atom.Mvp.WebApi.RateLimits
{
    public class RateLimitsClientCounter
    {
        public int Counter { get; set; }
        public DateTime LastCallTimeUtc { get; set; }
    }
}

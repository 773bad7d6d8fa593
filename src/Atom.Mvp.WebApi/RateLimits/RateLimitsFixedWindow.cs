/*
 * Marks an action for rate limiting at MaxRequests calls per TimeWindow seconds, by default one
 * per 10.
 */
using System;

namespace Atom.Mvp.WebApi.RateLimits
{
    [AttributeUsage(AttributeTargets.Method)]
    public class RateLimitsFixedWindow : Attribute
    {
        public int TimeWindow { get; set; } = 10;
        public int MaxRequests { get; set; } = 1;
    }
}

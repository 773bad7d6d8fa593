/*
 * Checks that a cached message is served until one of its data contexts is reset. Also checks that
 * the fail-retry counter counts retries, and that its service refuses a model from this assembly.
 */
using Atom.Mvp;
using Atom.Network.FailRetry;
using Atom.Network.Rpc;
using Xunit;

namespace LorroRix.Tests;

public class AtomNetworkTests
{
    /// <summary>
    /// A read-access cache entry that lives 600 and is tagged with the given contexts, its key
    /// built at construction so the test can look it up.
    /// </summary>
    private sealed class CachedMsg : Message<int, string>
    {
        public CachedMsg(string result, params string[] contexts) : base(1)
        {
            Result = result;
            CacheAction = CacheAccess.Read;
            CacheLifeTime = 600;
            CacheDataContexts = contexts;
            CreateCacheKey();
        }
    }

    public sealed class UnlicensedModel : Model
    {
        public override void Init() { }
    }

    [Fact]
    public void MessageCache_ServesStoredResultUntilItsContextIsReset()
    {
        using var cache = new MessageCache();
        var msg = new CachedMsg("laps", "Cars", "Laps");
        cache.SetMessage(msg);

        Assert.True(cache.TryGetMessage(msg.CacheKey, out IMessage cached));
        Assert.Equal("laps", cached.GetObjResult());

        // Resetting a context the message doesn't carry leaves it cached.
        cache.ResetContexts(new[] { "Other" });
        Assert.True(cache.TryGetMessage(msg.CacheKey, out _));

        // "Laps" is one of its contexts, so the entry is dropped.
        cache.ResetContexts(new[] { "Laps" });
        Assert.False(cache.TryGetMessage(msg.CacheKey, out _));
    }

    [Fact]
    public void FailRetry_CountsRetries_AndItsServiceNeedsALicence()
    {
        var counter = new FailRetryCounter("action");
        counter.IncrementRetryCounter();
        // One increment gives 2, so the counter starts at 1.
        Assert.Equal(2, counter.RetryCount);

        // UnlicensedModel lives in the test assembly, so the service constructor throws.
        var refused = Assert.Throws<Exception>(() => new ServiceFailRetry<UnlicensedModel>());
        Assert.Contains("Service instance allowed only from the same assembly or from trusted assembly", refused.Message);
    }
}

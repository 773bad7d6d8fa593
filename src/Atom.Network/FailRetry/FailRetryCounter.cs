/*
 * Tracks failures for one action id. The count starts at 1 because the counter is created on the
 * first failure, and it only grows.
 */
namespace Atom.Network.FailRetry
{
    public class FailRetryCounter
    {
        public FailRetryCounter(string id)
        {
            Id = id;
            RetryCount = 1;
        }

        public string Id { get; private set; }
        public int RetryCount { get; private set; }

        public void IncrementRetryCounter()
        {
            RetryCount += 1;
        }
    }
}

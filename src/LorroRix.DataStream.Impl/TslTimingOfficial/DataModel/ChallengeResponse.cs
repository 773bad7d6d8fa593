/*
 * Data holder pairing an ApiKey string with a ResponseString; both default to null.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class ChallengeResponse
    {
        public string ApiKey { get; set; }
        public string ResponseString { get; set; }
    }
}

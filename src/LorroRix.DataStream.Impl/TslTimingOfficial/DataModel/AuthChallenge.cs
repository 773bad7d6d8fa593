/*
 * Data holder with a single settable ChallengeString property, null until assigned.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class AuthChallenge
    {
        public string ChallengeString { get; set; }
    }
}

/*
 * Data holder whose only member, Success, is non-nullable and defaults to false.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class AuthResult
    {
        public bool Success { get; set; }
    }
}

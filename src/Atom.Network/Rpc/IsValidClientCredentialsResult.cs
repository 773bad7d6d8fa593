/*
 * Serializable answer that tells whether the client credentials given are valid.
 */
using System.Runtime.Serialization;

namespace Atom.Network.Rpc
{
    [DataContract]
    public class IsValidClientCredentialsResult
    {
        [DataMember(Order = 1)]
        public bool IsValid { get; set; }
    }
}

using System.Runtime.Serialization;

namespace Atom.Network.Rpc
{
    /// <summary>
    /// Answer to a login: the token and the credentials the server kept, or the error.
    /// </summary>
    [DataContract]
    public class AuthenticationResult
    {
        public AuthenticationResult()
        {
        }

        public AuthenticationResult(string errMsg, ClientCredentials credentials, string tokenId = null)
        {
            ErrMsg = errMsg;
            Credentials = credentials;
            TokenId = tokenId;
        }

        [DataMember(Order = 1)]
        public string ErrMsg { get; set; }

        [DataMember(Order = 2)]
        public ClientCredentials Credentials { get; set; }

        [DataMember(Order = 3)]
        public string TokenId { get; set; }
    }
}

using Atom.Core;
using Atom.Network.Rpc;
using NLog;
using System;
using System.Threading.Tasks;

namespace Atom.Network.Grpc.Client
{
    /// <summary>
    /// Base class for client authentification
    /// </summary> 
    public abstract class ClientAuthentificationBase
    {

        /// <summary>
        /// override this methdod to manage authentification process with your server
        /// </summary>
        /// <returns></returns>
        protected abstract Task<AuthenticationResult> AuthenticateClient(bool isLocalMode);

        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        ///constructor  
        /// </summary> 
        public ClientAuthentificationBase()
        {

        }

        /// <summary>
        /// Current client credentials  
        /// </summary> 
        public ClientCredentials ClientCredentials { get; private set; }

        /// <summary>
        /// Current token Id for the connection  
        /// </summary> 
        public string TokenId { get; private set; }

        /// <summary>
        /// If is authentificated  
        /// </summary> 
        public bool IsAuthentificated => !string.IsNullOrWhiteSpace(TokenId) && ClientCredentials != null;

        /// <summary>
        /// Last success authentificated time  in UTC
        /// </summary> 
        public DateTime LastSuccesAuthentUtc { get; private set; }

        /// <summary>
        /// Current client host name
        /// </summary> 
        public string ClientHostName => System.Net.Dns.GetHostName();

        /// <summary>
        /// Current client user name
        /// </summary> 
        public string ClientUserName => System.Environment.UserName;

        /// <summary>
        /// Authentificate the client
        /// </summary>
        /// <param name="clientCredentials"></param>
        /// <returns></returns>
        public async Task<Result> AuthenticateClient(ClientCredentials clientCredentials, bool isLocalMode = false)
        {
            // A null argument clears any earlier session, so IsAuthentificated turns false rather
            // than keeping a stale token.
            if (clientCredentials == null)
            {
                TokenId = null;
                ClientCredentials = null;
                return Result.Fail("Credentials are empty.");
            }

            // Credentials are stored and stamped with this machine's host and user name before the
            // override runs, so AuthenticateClient() can read them from ClientCredentials.
            ClientCredentials = clientCredentials;
            ClientCredentials.HostName = ClientHostName;
            ClientCredentials.UserName = ClientUserName;

            var authenticateClient = await AuthenticateClient(isLocalMode);

            // Success needs both a non-blank token and returned credentials; the server's
            // credentials then replace the ones passed in.
            if (!string.IsNullOrWhiteSpace(authenticateClient.TokenId) && authenticateClient.Credentials != null)
            {
                TokenId = authenticateClient.TokenId;
                ClientCredentials = authenticateClient.Credentials;
                LastSuccesAuthentUtc = DateTime.UtcNow;
                return Result.Ok();
            }

            if (!string.IsNullOrEmpty(authenticateClient.ErrMsg))
            {
                _logger.Warn("AuthenticateClient failed: " + authenticateClient.ErrMsg);
            }

            // Any failure wipes the token and credentials, so a failed retry also logs out a
            // previously valid session.
            TokenId = null;
            ClientCredentials = null;
            // Falls back to a generic message only when ErrMsg is null; an empty ErrMsg is
            // returned as is.
            return Result.Fail(authenticateClient.ErrMsg ?? "Authentification failed.");
        }

    }
}

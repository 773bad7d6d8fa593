/*
 * Issues session tokens to authenticated clients and keeps them in memory, each mapped to its
 * client info and an authentication ticket. Authenticate first runs CheckClientCredentials, which
 * for Windows logins rewrites UserLogin. It then runs the subclass's version and restriction hooks
 * and, if both pass, stores a new GUID token. The other methods read or change that one shared
 * dictionary: lookups by token, client listing, removal by token or client id, marking the
 * subscribed client, and expiring day-old web tokens.
 */
using Atom.Core;
using Atom.Mvp;

using Microsoft.AspNetCore.Authentication;

using ProtoBuf.Grpc;

using System.Collections.Concurrent;
using System.Security.Claims;


namespace Atom.Network.Grpc.Server.Authentification
{
    /// <summary>
    /// Holds the session tokens in memory, keyed by token string. Subclasses supply the credential,
    /// version and restriction checks.
    /// </summary>
    public abstract class AuthentServiceBase : MvpObject, IAuthentService
    {
        /// <summary>
        /// The cap counts stored tokens, not distinct clients, so a client that authenticates twice
        /// uses two of the 128 slots.
        /// </summary>
        private const int MaxClientCount = 128;
        /// <summary>
        /// Several entries can share one client id, because each successful Authenticate adds a
        /// fresh token and nothing removes that client's earlier ones.
        /// </summary>
        private ConcurrentDictionary<string, TokenInfo> _tokens = new();

        public AuthentServiceBase() : base() { }

        #region IAuthentService

        /// <summary>
        /// The token is returned only on success. Each failure throws an RpcException with a gRPC
        /// status and a "msg" trailer: Unauthenticated, FailedPrecondition, PermissionDenied, or
        /// ResourceExhausted.
        /// </summary>
        public Result<Rpc.ClientInfo> Authenticate(Rpc.ClientCredentials clientCredentials, out String token, bool checkVersion = true, string authentType = "TokenAuthenticationHandler")
        {
            token = null;
            if (CheckClientCredentials(clientCredentials))
            {
                // For Windows logins this is already the name resolved by CheckClientCredentials.
                // That name is also what CreateAuthenticationTicket writes into the claims.
                var login = clientCredentials.UserLogin;
                if (clientCredentials.IsWindowsAuthentication)
                {
                    login = clientCredentials.UserLogin ?? string.Empty;
                }

                string errMsg = null;

                // Any handler name other than the default makes the client a Web client, and web
                // tokens are the ones RevokeOlderWebTokens can expire.
                var category = authentType == "TokenAuthenticationHandler" ? Rpc.ClientInfoCategory.Client : Rpc.ClientInfoCategory.WebApp;
                var ci = new Rpc.ClientInfo(clientCredentials, clientCredentials.VersionClient, clientCredentials.IdClient, clientCredentials.TypeClient, login, DateTime.Now, clientCredentials.UserName, clientCredentials.HostName, category);

                // Passing checkVersion as false skips the hook entirely, and errMsg then stays
                // null.
                bool isGoodversion = checkVersion ? ClientIsGoodVersion(clientCredentials.VersionClient, out errMsg) : true;
                // The restriction hook runs even when the version check has already failed, so
                // subclasses must not assume a valid version here.
                bool isRestricted = ClientIsRestricted(login, clientCredentials.UserName, clientCredentials.HostName, category, out var errMsgRestricted);
                if (isGoodversion && !isRestricted)
                {
                    // The limit is checked and then the token is added, in two separate steps, so
                    // logins racing each other can push the count slightly past 128.
                    if (_tokens.Count() < MaxClientCount)
                    {
                        var id = Guid.NewGuid();
                        token = id.ToString();
                        // The ticket is built before the entry is stored, so a lookup never finds
                        // a token without its ticket.
                        var ticket = CreateAuthenticationTicket(clientCredentials, token, authentType);
                        // A fresh GUID key makes a duplicate practically impossible, so the TryAdd
                        // result is not checked.
                        _tokens.TryAdd(token, new TokenInfo(ci.IdClient, ci, ticket));
                        return (Result.Ok<Rpc.ClientInfo>(ci));
                    }
                    else
                    {
                        var err = "Max concurrent connected clients reached.";
                        throw new global::Grpc.Core.RpcException(new global::Grpc.Core.Status(global::Grpc.Core.StatusCode.ResourceExhausted, err), new global::Grpc.Core.Metadata { { "msg", err } });
                    }
                }

                // When the version is wrong and the client is also restricted, only the
                // FailedPrecondition error reaches the caller.
                if (!isGoodversion)
                    throw new global::Grpc.Core.RpcException(new global::Grpc.Core.Status(global::Grpc.Core.StatusCode.FailedPrecondition, errMsg), new global::Grpc.Core.Metadata { { "msg", errMsg } });

                if (isRestricted)
                    throw new global::Grpc.Core.RpcException(new global::Grpc.Core.Status(global::Grpc.Core.StatusCode.PermissionDenied, errMsgRestricted), new global::Grpc.Core.Metadata { { "msg", errMsgRestricted } });
                
            }
            else
            {
                string err = "Login or password invalid.";
                // Null credentials, an unknown login and a wrong password all produce this same
                // message and status.
                throw new global::Grpc.Core.RpcException(new global::Grpc.Core.Status(global::Grpc.Core.StatusCode.Unauthenticated, err), new global::Grpc.Core.Metadata { { "msg", err } });
            }
            return (Result.Fail<Rpc.ClientInfo>("Unable to authenticate the user."));
        }

        public bool CheckClientCredentials(Rpc.ClientCredentials clientCredentials)
        {
            // The result is false for null credentials, and for a password login missing either
            // the login or the password.
            bool isValid = false;
            if (clientCredentials != null)
            {
                if (clientCredentials.IsWindowsAuthentication)
                {
                    // For Windows logins, this overwrites UserLogin with the name resolved from
                    // the Windows hash. Authenticate then reads that resolved login.
                    clientCredentials.UserLogin = GetUserNameFromWindowsAuthentication(clientCredentials.WindowsUser, clientCredentials.Sid);
                    // A resolved name that is null or empty rejects the Windows login.
                    isValid = !String.IsNullOrEmpty(clientCredentials.UserLogin ?? string.Empty);
                }
                else
                {
                    if (clientCredentials.UserLogin != null && clientCredentials.UserPassword != null)
                    {
                        // Empty strings pass the null check and are left for the subclass to
                        // judge.
                        isValid = ClientIsAllowToConnnect(clientCredentials.UserLogin, clientCredentials.UserPassword);
                    }
                }
            }
            return isValid;
        }

        /// <summary>
        /// This mirrors CheckClientCredentials, but a password login returns the subclass's 2FA
        /// result unchanged. A Windows login yields a result carrying only IsValid.
        /// </summary>
        public Rpc.IsValidClientCredentialsResult CheckClientCredentials2FA(Rpc.ClientCredentials clientCredentials)
        {
            bool isValid = false;
            if (clientCredentials != null)
            {
                if (clientCredentials.IsWindowsAuthentication)
                {
                    clientCredentials.UserLogin = GetUserNameFromWindowsAuthentication(clientCredentials.WindowsUser, clientCredentials.Sid);
                    isValid = !String.IsNullOrEmpty(clientCredentials.UserLogin ?? string.Empty);
                }
                else
                {
                    if (clientCredentials.UserLogin != null && clientCredentials.UserPassword != null)
                    {
                        return ClientIsAllowToConnnect2FA(clientCredentials.UserLogin, clientCredentials.UserPassword);
                    }
                }
            }
            return new Rpc.IsValidClientCredentialsResult { IsValid = isValid };
        }

        /// <summary>
        /// Returns null for an empty or unknown token. It never throws on null, unlike
        /// ValidateToken.
        /// </summary>
        public Rpc.ClientInfo GetClientInfoByTokenId(String tokenId)
        {
            if (!String.IsNullOrEmpty(tokenId))
            {
                TokenInfo tokenInfo;
                if (_tokens.TryGetValue(tokenId, out tokenInfo))
                {
                    return tokenInfo.ClientInfo;
                } 
            }

            return null;
        }

        /// <summary>
        /// The list is a snapshot taken while enumerating the concurrent dictionary, so later
        /// logins or removals do not change it.
        /// </summary>
        public IEnumerable<Rpc.ClientInfo> GetClients(bool subcribedClientOnly = false)
        {
            var clients = new List<Rpc.ClientInfo>();
            foreach (var token in _tokens)
            {
                // The flag is set through TokenIsLinkToSubscribedClient, which
                // BroadcasterService.SubscribeClient calls after a successful add.
                if (subcribedClientOnly && !token.Value.IsClientSubscribed)
                    continue;

                clients.Add(token.Value.ClientInfo);
            }
            return clients;
        }

        public bool RemoveToken(String tokenId)
        {
            if (!String.IsNullOrEmpty(tokenId))
            {
                // Returns false when the token was never stored or has already been removed.
                return this._tokens.TryRemove(tokenId, out _);
            }
            return false;
        }

        public bool RemoveTokenByClientId(Guid clientId)
        {
            // Guid.Empty never matches and returns false without scanning.
            if (clientId != Guid.Empty)
            {
                // Only the first token found for the client id is removed. Any other tokens for
                // the same id stay.
                foreach (var token in this._tokens.ToArray())
                {
                    if (token.Value.ClientId == clientId)
                    {
                        // ToArray scans a snapshot, so another thread may remove the key first;
                        // TryRemove then returns false.
                        return this._tokens.TryRemove(token.Key, out _);
                    }
                }
            }
            return false;
        }

        public void RevokeOlderWebTokens()
        {
            try
            {
                // Web tokens created at least 24 hours before now are removed. This assumes
                // CreatedAt is in UTC, like the cutoff.
                var today = DateTime.UtcNow.AddDays(-1);
                // Iterating a snapshot lets entries be removed while the loop is running.
                foreach (var token in this._tokens.ToArray())
                {
                    // Example: at 10:00 UTC the cutoff is 10:00 the previous day, so a web token
                    // created at 09:59 that day is removed, while one created at 10:01 stays.
                    if (token.Value.IsWebClient && token.Value.CreatedAt <= today)
                    {
                        this._tokens.TryRemove(token.Key, out _);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, and tokens removed before the failure stay
                // removed.
                Logger.Warn( GetType().Name + ".RevokeAllWebTokens err: " + ex.Message);
            }
        }

        /// <summary>
        /// Only the first token found for the client id is marked, so a client holding several
        /// tokens has just one of them listed by GetClients(true).
        /// </summary>
        public void TokenIsLinkToSubscribedClient(Guid clientId)
        {
            if (clientId != Guid.Empty)
            {
                foreach (var token in this._tokens.ToArray())
                {
                    if (token.Value.ClientId == clientId)
                    {
                        token.Value.SetClientSubscribed();
                        return;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// This is the lookup path that returns the stored ticket for a token, or null when the
        /// token is unknown.
        /// </summary>
        public AuthenticationTicket ValidateToken(String token)
        {
            TokenInfo tokenInfo;
            // Unlike GetAuthenticationTicketByTokenId, there is no empty check here, and a null
            // token throws from the dictionary lookup.
            if (this._tokens.TryGetValue(token, out tokenInfo))
            {
                return tokenInfo.Ticket;
            }
            return null;
        }

        public AuthenticationTicket GetAnonymousAuthenticationTicket()
        {
            // The anonymous ticket is never stored and carries no token, so no serialnumber claim
            // links it to a session.
            var id = new ClaimsIdentity(new[] { new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", "Anonymous") }, "TokenAuthenticationHandler");
            // The scheme name here differs from the identity's authentication type, whereas
            // CreateAuthenticationTicket uses authentType for both.
            return new AuthenticationTicket(new ClaimsPrincipal(id), "TokenAuthenticationScheme");
        }

        public AuthenticationTicket GetAuthenticationTicketByTokenId(String tokenId)
        {
            if (!String.IsNullOrEmpty(tokenId))
            {
                TokenInfo tokenInfo;
                if (this._tokens.TryGetValue(tokenId, out tokenInfo))
                {
                    // Returns null for empty or unknown ids, the same as GetClientInfoByTokenId.
                    return tokenInfo?.Ticket;
                }
            }
            return null;
        }

        #endregion

        #region Virtual and abstract interface function

        /// <summary>
        /// CheckClientCredentials calls this overload with both hashes, and a subclass can override
        /// it to support SID lookups.
        /// </summary>
        protected virtual String GetUserNameFromWindowsAuthentication(String windowsAuthenticationHash, String sidHash)
        {
            // Only this path is implemented when no SID is given. When a SID is supplied, it
            // throws unless a subclass overrides this method.
            if(!string.IsNullOrEmpty(sidHash ?? string.Empty))
                throw new NotImplementedException();
            return this.GetUserNameFromWindowsAuthentication(windowsAuthenticationHash);
        }

        protected virtual Rpc.IsValidClientCredentialsResult ClientIsAllowToConnnect2FA(String login, String password)
        {
            // Subclasses that support 2FA override this; the base returns a result with default
            // property values.
            return new Rpc.IsValidClientCredentialsResult();
        }
        #endregion

        #region Privates Functions
        /// <summary>
        /// The token id is stored in the serialnumber claim, which ties the principal back to its
        /// session.
        /// </summary>
        private AuthenticationTicket CreateAuthenticationTicket(Rpc.ClientCredentials clientCredentials, string tokenId, string authentType = "TokenAuthenticationHandler")
        {
            // Create Authentication Ticket
            var id = new ClaimsIdentity(
                        new[] {
                            new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", clientCredentials.UserLogin),
                            new Claim( "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", clientCredentials.UserLogin),
                            new Claim( "http://schemas.microsoft.com/ws/2008/06/identity/claims/serialnumber", tokenId)},
                        authenticationType: authentType);
            // With the default handler name, both the identity type and the scheme are
            // "TokenAuthenticationHandler".
            return new AuthenticationTicket(new ClaimsPrincipal(id), authentType);
        }

        /// <summary>
        /// Must return the login name for the hash; null or empty makes the Windows login fail.
        /// </summary>
        protected abstract String GetUserNameFromWindowsAuthentication(String windowsAuthenticationHash);
        /// <summary>
        /// Decides password logins in CheckClientCredentials; false produces the Unauthenticated
        /// error.
        /// </summary>
        protected abstract bool ClientIsAllowToConnnect(String login, String password);
        /// <summary>
        /// errMsg becomes both the FailedPrecondition status detail and the "msg" trailer.
        /// </summary>
        protected abstract bool ClientIsGoodVersion(string numVersion, out string errMsg);
        /// <summary>
        /// Returning true rejects the client with PermissionDenied, and errMsg is sent to it in the
        /// status and trailer.
        /// </summary>
        protected abstract bool ClientIsRestricted(string login, string userName, string hostName, Atom.Network.Rpc.ClientInfoCategory category, out string errMsg);
        #endregion


    }
}

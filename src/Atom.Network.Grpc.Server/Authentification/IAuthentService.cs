using Atom.Core;
using Atom.Network.Rpc;
using Microsoft.AspNetCore.Authentication;

namespace Atom.Network.Grpc.Server.Authentification;

public interface IAuthentService
{
    /// <summary>
    /// The token is returned through the out parameter. The default authentType is the handler's
    /// class name, not the scheme name.
    /// </summary>
    Result<ClientInfo> Authenticate(ClientCredentials clientCredentials, out string token, bool checkVersion = true, string? authentType = nameof(TokenAuthenticationHandler));

    /// <summary>
    /// Check if client credentials are correct
    /// </summary>
    bool CheckClientCredentials(ClientCredentials clientCredentials);

    /// <summary>
    /// Second factor authentication check
    /// </summary>
    /// <returns>Indicate if the TwoFactorAuthenticationCode is correct</returns>
    IsValidClientCredentialsResult CheckClientCredentials2FA(ClientCredentials clientCredentials);

    ClientInfo GetClientInfoByTokenId(string tokenId);
    /// <summary>
    /// With true, only clients whose token was marked as subscribed are returned.
    /// </summary>
    IEnumerable<ClientInfo> GetClients(bool subcribedClientOnly = false);
    bool RemoveToken(string tokenId);
    bool RemoveTokenByClientId(Guid clientId);

    /// <summary>
    /// Check if token is valid
    /// </summary>
    AuthenticationTicket ValidateToken(string token);

    AuthenticationTicket GetAnonymousAuthenticationTicket();

    AuthenticationTicket? GetAuthenticationTicketByTokenId(string tokenId);
    /// <summary>
    /// Marks the token that belongs to clientId as subscribed, which affects GetClients(true).
    /// </summary>
    void TokenIsLinkToSubscribedClient(Guid clientId);

    /// <summary>
    /// Revokes only tokens that belong to web clients, as told apart by the cookie-scheme flag.
    /// </summary>
    void RevokeOlderWebTokens();
}

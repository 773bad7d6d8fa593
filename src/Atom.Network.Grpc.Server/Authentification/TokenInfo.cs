/*
 * Records one issued token: client id and info, optional ticket and UTC creation time, plus a
 * subscribed flag that SetClientSubscribed can only turn on.
 */
using Atom.Network.Rpc;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;

namespace Atom.Network.Grpc.Server.Authentification;

internal class TokenInfo
{
    public TokenInfo(Guid clientId, ClientInfo clientInfo, AuthenticationTicket? ticket)
    {
        CreatedAt = DateTime.UtcNow;
        Ticket = ticket;
        ClientId = clientId;
        ClientInfo = clientInfo;
        // Web client means the ticket used the cookie scheme; a null ticket gives false.
        IsWebClient = ticket?.AuthenticationScheme == CookieAuthenticationDefaults.AuthenticationScheme;
    }

    public Guid ClientId { get; private set; }
    public ClientInfo ClientInfo { get; private set; }
    public DateTime CreatedAt { get; private set; }
    public AuthenticationTicket? Ticket { get; private set; }
    public bool IsClientSubscribed { get; private set; }
    public bool IsWebClient { get; private set; }

    public void SetClientSubscribed()
    {
        IsClientSubscribed = true;
    }
}

/*
 * Options for the token scheme; Name is the scheme identifier used at registration.
 */
using Microsoft.AspNetCore.Authentication;

namespace Atom.Network.Grpc.Server.Authentification;

public class TokenAuthenticationSchemeOptions : AuthenticationSchemeOptions
{
    public const string Name = "TokenAuthenticationScheme";

    public TokenAuthenticationSchemeOptions()
    {
    }
}

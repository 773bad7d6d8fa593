/*
 * Authenticates every request unconditionally, without reading headers, returning success with a
 * principal whose single identity has no claims.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Security.Claims;
using System.Text.Encodings.Web;

namespace Atom.Network.Grpc.Server.Authentification;

public class EmptyAuthenticationHandler : AuthenticationHandler<EmptyAuthenticationSchemeOptions>
{
	public const string AuthorizationTokenHeader = "EmptyAuth";

	public EmptyAuthenticationHandler(IOptionsMonitor<EmptyAuthenticationSchemeOptions> options,
		ILoggerFactory logger,
		UrlEncoder encoder)
		: base(options, logger, encoder)
	{ }

	protected override Task<AuthenticateResult> HandleAuthenticateAsync()
	{
		// An identity built without an authentication type reports IsAuthenticated false, so
		// policies requiring an authenticated user still reject it.
		return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(new ClaimsIdentity()), "EmptyAuthenticationScheme")));
	}
}

/*
 * Authenticates each request from the AuthToken header. Endpoints that allow anonymous access get
 * the authentication service's anonymous ticket; otherwise the header value goes to
 * IAuthentService.ValidateToken. A missing header or a null ticket fails authentication.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Text.Encodings.Web;

namespace Atom.Network.Grpc.Server.Authentification;

public class TokenAuthenticationHandler : AuthenticationHandler<TokenAuthenticationSchemeOptions>
{
    public const string AuthorizationTokenHeader = "AuthToken";

    private IAuthentService _authentService;

    public TokenAuthenticationHandler(IOptionsMonitor<TokenAuthenticationSchemeOptions> options,
        ILoggerFactory logger,
        UrlEncoder encoder,
        IAuthentService authentService)
        : base(options, logger, encoder)
    {
        _authentService = authentService;
    }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        // Checked first so anonymous endpoints succeed even without a header; GetEndpoint is null
        // before routing runs, so the check then falls through to token validation.
        if (Context.GetEndpoint()?.Metadata?.GetMetadata<IAllowAnonymous>() != null)
        {
            return Task.FromResult(AuthenticateResult.Success(_authentService.GetAnonymousAuthenticationTicket()));
        }

        // An absent header converts to null, and several values under this name are joined with
        // commas before validation.
        string? token = Request.Headers[AuthorizationTokenHeader];
        if (string.IsNullOrEmpty(token))
        {
            return Task.FromResult(AuthenticateResult.Fail("Authorization header not found"));
        }

        AuthenticationTicket? authenticationTicket = _authentService.ValidateToken(token);
        if (authenticationTicket == null)
        {
            return Task.FromResult(AuthenticateResult.Fail("Fail to authenticate the user"));
        }

        return Task.FromResult(AuthenticateResult.Success(authenticationTicket));
    }
}

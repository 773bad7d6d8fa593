/*
 * Registers ASP.NET Core authentication with the token scheme as both default and challenge
 * scheme, handled by TokenAuthenticationHandler with empty option setup, and returns the builder
 * so further schemes can be chained.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.DependencyInjection;

namespace Atom.Network.Grpc.Server.Authentification;

public static class TokenAuthenticationExtensions
{
	public static AuthenticationBuilder UseTokenAuthentication(this IServiceCollection services)
	{
		return services.AddAuthentication(options =>
		 {
			 options.DefaultScheme = TokenAuthenticationSchemeOptions.Name;
			 options.DefaultChallengeScheme = TokenAuthenticationSchemeOptions.Name;
		 })
			.AddScheme<TokenAuthenticationSchemeOptions, TokenAuthenticationHandler>(TokenAuthenticationSchemeOptions.Name, option => { });
	}
}

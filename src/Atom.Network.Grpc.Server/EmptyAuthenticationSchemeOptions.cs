using Microsoft.AspNetCore.Authentication;

/// <summary>
/// Empty authentification scheme
/// </summary>
public class EmptyAuthenticationSchemeOptions : AuthenticationSchemeOptions
{
	/// <summary>
	/// Scheme name to pass when registering this options type with the authentication builder.
	/// </summary>
	public const string Name = "EmptyAuthenticationScheme";
}

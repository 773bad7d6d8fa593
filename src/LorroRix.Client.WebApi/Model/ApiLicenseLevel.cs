namespace LorroRix.Client.WebApi.Model;

/// <summary>
/// Licence tiers of the API methods, lowest first, named as LicenseLevelAttribute takes them.
/// </summary>
public enum ApiLicenseLevel
{
    STARTER = 0,
    STANDARD = 1,
    ADVANCED = 2,
}

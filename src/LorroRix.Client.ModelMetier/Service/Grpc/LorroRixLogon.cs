namespace LorroRix.Client.ModelMetier.Service.Grpc;

/// <summary>
/// Connection mode of a reconnection with the guest account (no user, no password).
/// </summary>
internal static class LorroRixLogon
{
    public const string GuestLogon = "Guest";
}

namespace LorroRix.Client.IService.Service;

/// <summary>Outcome of a request to the video stream service.</summary>
public enum VideoStreamErrors
{
    None,
    Error,
    NotAvailable
}

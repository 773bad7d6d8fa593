namespace LorroRix.Client.ModelMetier.Service.Grpc;

/// <summary>
/// Key of the gRPC channel shared by the plain (non duplex) services such as the authentication.
/// </summary>
public interface ICommonGrpcChannel
{
}

/*
 * Result object that holds a server version string, assigned only by its constructor.
 */
namespace LorroRix.Grpc.IService
{
	public class GetServerVersionResult
	{		
		public GetServerVersionResult(string serverVersion)
		{
			ServerVersion = serverVersion;
		}

		public string ServerVersion { get; private set; }
	}
}

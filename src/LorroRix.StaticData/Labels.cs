/*
 * String keys that name components and services, with local and remote variants. ServerLabel.Model
 * returns ModelServerLocal or ModelServer from these constants. In LabelService a constant's text
 * can differ from its name: RpcLocal is "ServiceRpcServerLocal".
 */
namespace LorroRix.StaticData
{
    public static class LabelComponant
    {        
        public const string ModelServerLocal = "ModelServerLocal";
        public const string ModelServer = "ModelServer";
        public const string IGrpcClientFactoryLocal = "IGrpcClientFactoryLocal";
        public const string IGrpcClientFactoryRemote = "IGrpcClientFactoryRemote";
    }

    public static class LabelService
    {
        public const string RpcLocal = "ServiceRpcServerLocal";
        public const string Rpc = "ServiceRpcServer";
        public const string MediaWebApiHost = "MediaWebApiHost";
    }
}

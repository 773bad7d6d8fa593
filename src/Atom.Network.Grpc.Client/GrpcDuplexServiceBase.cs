/*
 * Connects an MVP service to a gRPC duplex server and sends messages over that connection.
 * ConnectToServer first builds client credentials from either a login and password or the current
 * Windows identity. It then configures the network transport, or calls a local-server hook in
 * local mode, and replaces the gRPC client through the subclass's CreateGrpcClientInstance. Next
 * it authenticates and opens the duplex stream with call options that carry the auth token. The
 * outcome is reported as the MVP message "ConnectionRemotingValidated", or as
 * "ConnectionRemotingFailed" with a reason. The synchronous send registers a message id with
 * ClientMessageHandler before sending, so the reply can be awaited, and a disconnection releases
 * any such waits.
 */
using Atom.Core;
using Atom.Core.Proxy;
using Atom.Mvp;
using Atom.Mvp.Lib.ServerConnectionView;
using Atom.Network.Communication.Rpc;
using Atom.Network.Rpc;
using Grpc.Core;
using System.Runtime.InteropServices;

namespace Atom.Network.Grpc.Client
{
    /// <summary>
    /// TM is the model type of the MVP service; T is passed to GrpcClientDuplexBase as its first
    /// type argument, with IMessage used for both sending and receiving.
    /// </summary>
    public abstract class GrpcDuplexServiceBase<TM, T> : Service<TM>, IServerConnectionService where TM : Model where T : class
    {
        /// <summary>
        /// These are fallback texts, used when the server's RpcException has no usable "msg"
        /// trailer; subclasses can replace them through the protected properties below.
        /// </summary>
        private string _badVersionRmExceptionMessage = "Your version is too old to be able to connect to the server.";
        private string _loginFailledRmExceptionMessage = "Invalid login or your password.";
        private string _userRestrictedWcfExceptionMessage = "Connection refused. Too much users are already connected, check your license.";

        public GrpcDuplexServiceBase(GrpcClientConfigurationBase grpcClientConfiguration, ClientMessageHandlerBase clientMessageHandler, ClientAuthentificationBase clientAuthentificationService)
        {
            GrpcClientConfiguration = grpcClientConfiguration;
            ClientMessageHandler = clientMessageHandler;
            ClientAuthentificationService = clientAuthentificationService;
        }

        public ClientMessageHandlerBase ClientMessageHandler { get; private set; }
        public GrpcClientDuplexBase<T, IMessage, IMessage> GrpcClient { get; protected set; }
        public ClientAuthentificationBase ClientAuthentificationService { get; private set; }

        /// <summary>
        /// Decides whether ConnectToServer configures the network transport or calls
        /// InitializeLocalServer, and is also passed to authentication.
        /// </summary>
        public bool IsLocalMode { get; private set; }

        public virtual string[] GetBindingModes
        {
            // These names are matched case-insensitively against RpcConnectMode when connecting.
            get { return new string[] { "Https" }; }
        }

        protected GrpcClientConfigurationBase GrpcClientConfiguration { get; set; }

        protected string BadVersionRmExceptionMessage { get { return _badVersionRmExceptionMessage; } set { _badVersionRmExceptionMessage = value; } }
        protected string LoginFailledRmExceptionMessage { get { return _loginFailledRmExceptionMessage; } set { _loginFailledRmExceptionMessage = value; } }
        protected string UserRestrictedWcfExceptionMessage { get { return _userRestrictedWcfExceptionMessage; } set { _userRestrictedWcfExceptionMessage = value; } }

        public virtual void ActiveLocalMode(bool value)
        {
            IsLocalMode = value;
        }

        public async Task ConnectToServer(string serverAddress, int serverPort, string connectionMode, string user, string password, bool isWindowsAuthentication, ProxySetting proxySetting, Guid? clientId = null)
        {
            string message = null;
            try
            {
                var credentials = new ClientCredentials()
                {
                    IdClient = (clientId.HasValue && clientId.Value != Guid.Empty ? clientId.Value : Guid.NewGuid()),
                    UserLogin = user,
                    UserPassword = password,
                    IsWindowsAuthentication = isWindowsAuthentication,
                    VersionClient = AtomAssemblyInfo.AssemblyVersion
                };

                if (isWindowsAuthentication)
                {
                    credentials.UserLogin = string.Empty;
                    credentials.UserPassword = string.Empty;
                    credentials.WindowsUser = Core.Security.AtomSecurity.EncodeWindowsAuthentication(Environment.UserDomainName + "\\" + Environment.UserName);
                    credentials.Sid = Core.Security.AtomSecurity.EncodeWindowsAuthentication(Core.Security.AtomSecurity.GetCurrentUserSid());
                }

                if (IsLocalMode == false)
                {
                    // The parse result is ignored, so an unknown string leaves the enum default;
                    // HTTPS is enabled only when the text parses to Https, for example "https"
                    // gives true and any other name gives false.
                    Enum.TryParse<RpcConnectMode>(connectionMode, true, out var mode);
                    var httpsEnabled = false;

                    if (mode == RpcConnectMode.Https)
                    {
                        httpsEnabled = true;
                    }

                    GrpcClientConfiguration.SetGrpcClientBaseConfig(serverAddress, serverPort, httpsEnabled, proxySetting);
                    GrpcClientConfiguration.Configure();
                    // Cleared before the connection attempt so that text later found in the
                    // Internal catch belongs to this attempt only.
                    GrpcClientConfiguration.CertificateValidationErrorMsg.Clear();
                }
                else
                {
                    InitializeLocalServer();
                }
                // The previous client is disposed before it is replaced, so its stream is closed
                // before a new instance is assigned.
                if (GrpcClient is not null) await GrpcClient.DisposeAsync().ConfigureAwait(false);
                // The subclass must assign GrpcClient here, because the next lines dereference it.
                CreateGrpcClientInstance();
                // When this connection ends, the callers still waiting for an answer are released.
                GrpcClient.Disconnected += (s, e) => ClientMessageHandler.ReleaseSynchroneWaits();

                //connexion du client
                try
                {
                    var result = await ClientAuthentificationService.AuthenticateClient(credentials, IsLocalMode);
                    if (result.IsSuccess)
                    {
                        // The interceptor reads TokenId each time a call is made, so every call
                        // carries the token current at that moment.
                        var callCredentials = CallCredentials.FromInterceptor(async (context, metadata) =>
                        {
                            metadata.Add("AuthToken", ClientAuthentificationService.TokenId);
                            await Task.CompletedTask;
                        });

                        CallOptions callOptions;
                        // gRPC normally attaches call credentials only on TLS channels, so in
                        // local mode or without HTTPS the token is also written directly into the
                        // request headers.
                        if (IsLocalMode || !GrpcClientConfiguration.EnableHttps)
                        {
                            var metadata = new Metadata();
                            metadata.Add("AuthToken", ClientAuthentificationService.TokenId);
                            // The positional arguments are headers, deadline, cancellation token,
                            // write options, propagation token and credentials.
                            callOptions = new(metadata, null, default, null, null, callCredentials);
                        }
                        else
                        {
                            callOptions = new(null, null, default, null, null, callCredentials);
                        }

                        // Connect reports its own failure through the result instead of throwing,
                        // and that error text becomes the failure reason.
                        var clientResult = GrpcClient.Connect(callOptions);
                        if (clientResult.IsFailure)
                        {
                            message = clientResult.ErrorMsg;
                        }
                        else
                        {
                            // The loss handler is attached only after a successful connect.
                            GrpcClient.ConnexionLosted += ClientConnexionLosted;
                        }
                    }
                    else
                    {
                        message = result.ErrorMsg;
                    }
                }
                catch (RpcException ex) when (ex.StatusCode == StatusCode.FailedPrecondition)
                {
                    var destails = ex.Trailers?.FirstOrDefault(e => e.Key == "msg");
                    if (!string.IsNullOrEmpty(destails?.Value))
                    {
                        message = destails.Value;
                    }
                    else
                    {
                        message = _badVersionRmExceptionMessage;
                    }
                }
                catch (RpcException ex) when (ex.StatusCode == StatusCode.Unauthenticated)
                {
                    message = _loginFailledRmExceptionMessage;
                }
                catch (RpcException ex) when (ex.StatusCode == StatusCode.PermissionDenied)
                {
                    var destails = ex.Trailers?.FirstOrDefault(e => e.Key == "msg");
                    if (!string.IsNullOrEmpty(destails?.Value))
                    {
                        message = destails.Value;
                    }
                    else
                    {
                        message = _userRestrictedWcfExceptionMessage;
                    }
                }
                catch (RpcException ex) when (ex.StatusCode == StatusCode.Internal)
                {
                    // The certificate text is used only when errors were collected and the
                    // exception mentions "ssl"; otherwise the message stays null and the generic
                    // text below applies.
                    if (GrpcClientConfiguration.CertificateValidationErrorMsg.Length > 0 && ex.ToString().Contains("ssl", StringComparison.InvariantCultureIgnoreCase))
                    {
                        message = GrpcClientConfiguration.CertificateValidationErrorMsg.ToString();
                    }
                }
                catch (Exception ex)
                {
                    message = ex.Message;
                }

                // The hook runs after every attempt, whether it succeeded or failed, before the
                // outcome is reported.
                AfterConnectionEnd();

                // Success is judged by the client's connection state, not by whether a message was
                // set.
                if (GrpcClient.IsConnected)
                {
                    SendMvpMsg("ConnectionRemotingValidated");
                }
                else
                {
                    if (string.IsNullOrEmpty(message)) message = "Connection failed for unknown reason.";
                    SendMvpMsg("ConnectionRemotingFailed", message);
                }

            }
            catch (Exception ex)
            {
                throw;
            }

        }

        protected abstract void CreateGrpcClientInstance();

        /// <summary>
        /// Does nothing when no client has been created yet.
        /// </summary>
        public void DisconnectToServer()
        {
            if (GrpcClient is not null)
            {
                Logger.Info("Client ask to disconnect.");
                GrpcClient.Disconnect();
                Logger.Info("Client disconnected.");
            }
        }

        public async Task<ClientSendServerResult> SendToServer(IMessage msg)
        {
            if (await GrpcClient.SendToServer(msg))
            {
                // The second flag is false because this is a fire-and-forget send with no reply
                // awaited.
                return new ClientSendServerResult(true, false, null);
            }
            else
            {
                return new ClientSendServerResult(false, false, null);
            }
        }

        public async Task<ClientSendServerResult> SendToServerSynchrone(IMessage msg)
        {
            // The id is registered before sending so that a reply arriving before the wait begins
            // still finds its entry.
            ClientMessageHandler.AddMessageSynchroneToWait(msg.MsgId);

            if (await GrpcClient.SendToServer(msg))
            {
                // Returns the reply matched by MsgId; a disconnection releases this wait through
                // the Disconnected handler set in ConnectToServer.
                var item = ClientMessageHandler.WaitMessageSynchrone(msg.MsgId);
                return new ClientSendServerResult(true, true, item);
            }
            else
            {
                // A failed send removes the registration so that no wait is left pending for this
                // id.
                ClientMessageHandler.RemoveMessageSynchroneToWait(msg.MsgId);
                return new ClientSendServerResult(false, true, null);
            }
        }

        #region virtual methods

        /// <summary>
        /// These hooks are empty by default; subclasses override them for local-server setup,
        /// post-connection work and reaction to a lost connection.
        /// </summary>
        protected virtual void InitializeLocalServer() { }
        protected virtual void AfterConnectionEnd() { }
        protected virtual void ClientConnexionLosted(object? sender, ClientEventArgs e) { }

        #endregion virtual methods
    }
}

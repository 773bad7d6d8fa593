/*
 * Runs the client end of a duplex gRPC link to the LorroRix server; the base class holds the
 * connection, the message handler and the authentication. Each outgoing message is stamped with
 * the current client credentials. It is sent only when the model's current user level reaches the
 * message's authorization level, and it is also handed to a waiting-popup helper, which hears back
 * through the handler's MessageDone event. The constructor wires that event and subscribes to the
 * MVP broadcast that disconnects every server link, and Dispose unhooks everything once. When a
 * gRPC client is created, a local or remote factory is resolved from the MVP kernel according to
 * local mode.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Atom.Core;
using Atom.Mvp.Lib.ServerConnectionView;
using Atom.Network.Grpc.Client;
using Atom.Network.Rpc;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ModelMetier.Service.Helpers;
using LorroRix.Client.StaticData;
using LorroRix.Grpc.IService;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.Service.Grpc;

public class ServiceGrpcDuplexClient
    : GrpcDuplexServiceBase<LorroRixClientModel, IDuplexService>, IServiceRpcClient, IServerConnectionService
{
    /// <summary>
    /// Backing field for ConnectionMode; nothing in this class reads it apart from the property.
    /// </summary>
    private EConnectionMode eConnectionMode;
    private readonly SendMessageWaitingPopup sendMessageWaitingPopup;
    /// <summary>
    /// Guards Dispose(bool) so the popup is disposed and handlers are released at most once.
    /// </summary>
    private bool disposed;

    public ServiceGrpcDuplexClient(GrpcClientConfigurationBase grpcClientConfiguration, ClientMessageHandlerBase clientMessageHandler, ClientAuthentificationBase clientAuthentificationService) : base(grpcClientConfiguration, clientMessageHandler, clientAuthentificationService)
    {
        // The popup helper gets a reference back to this service.
        sendMessageWaitingPopup = new SendMessageWaitingPopup(this);

        // Each call adds one MessageDone subscription, and ReleaseEventHandlers removes one, so a
        // second call leaves one subscription behind after release.
        InitializeEventHandlers();
        SubscribeMvpMsg(Atom.Mvp.Msg.DisconnectServerAll);
    }

    public Atom.Network.Rpc.ClientCredentials ClientInfo
    {
        get { return this.ClientAuthentificationService.ClientCredentials; }
    }
    public bool IsClientConnected
    {
        // With no gRPC client created yet, the service reports itself as not connected.
        get { return GrpcClient != null && GrpcClient.IsConnected; }
    }
    public IClientConnectedManager ConnectedClientMgr
    {
        get { return Mdl.ConnectedClientMgr; }
    }

    public EConnectionMode ConnectionMode
    {
        get => eConnectionMode;
        set => eConnectionMode = value;
    }

    public Atom.Mvp.MvpUserLevel UserLevel => Mdl.CurrentUserLevelPriority;
    public Guid InstanceId => Mdl.InstanceID;


    public override void OnMvpMsgreceived(string message, object args)
    {
        try
        {
            // Only the global disconnect broadcast is acted on; a failure is logged as a warning
            // so it does not escape into the MVP message dispatch.
            if (message == Atom.Mvp.Msg.DisconnectServerAll)
            {
                //Déconnection du serveur
                DisconnectToServer();
            }
        }
        catch (Exception ex)
        {
            this.Logger.Warn(ex);
        }
    }
    public void InitializeEventHandlers()
    {
        ClientMessageHandler.MessageDone += sendMessageWaitingPopup.MessageDone;
    }
    public void ReleaseEventHandlers()
    {
        ClientMessageHandler.MessageDone -= sendMessageWaitingPopup.MessageDone;
        if (GrpcClient != null)
        {
            GrpcClient.ConnexionLosted -= ClientConnexionLosted;
        }
    }
    public override void ActiveLocalMode(bool value)
    {
        base.ActiveLocalMode(value);
    }

    public bool SendWcfMsg(IMessagesLorroRix? msg)
    {
        try
        {
            msg!.Client = ClientInfo;

            // The user level enum is compared as an int, so with a user level of 2 and a message
            // level of 3 nothing is sent and the method returns false.
            if (msg != null && (int)Mdl.CurrentUserLevelPriority >= msg.AutorizationLevel)
            {
                // Blocks the calling thread until the asynchronous send finishes.
                var msgResult = SendToServer(msg).GetAwaiter().GetResult();
                if (msgResult.SendMsgSuccess)
                {
                    // The popup learns of the message only after a successful send; a failed send
                    // returns false without touching it.
                    sendMessageWaitingPopup.SendMessage(msg);
                    return true;
                }
            }
            return false;
        }
        catch (Exception ex)
        {
            Logger.Warn(ex);
            return false;
        }
    }
    public Atom.Network.Rpc.ClientSendServerResult SendWcfMsgSynchrone(IMessagesLorroRix msg)
    {
        try
        {
            msg!.Client = ClientInfo;

            // Unlike SendWcfMsg, the popup is told before the authorization check and before the
            // send.
            sendMessageWaitingPopup.SendMessage(msg);
            if (msg != null && (int)Mdl.CurrentUserLevelPriority >= msg.AutorizationLevel)
            {
                return SendToServerSynchrone(msg).GetAwaiter().GetResult();
            }
            // A refused message and a thrown exception both produce this same result.
            return new ClientSendServerResult(false, true, null);
        }
        catch (Exception ex)
        {
            this.Logger.Warn(ex);
            return new ClientSendServerResult(false, true, null);
        }
    }
    public string GetServerHostName()
    {
        string serverHost = GrpcClientConfiguration.BaseAddress ?? string.Empty;
        // The match ignores case, so "local" and "Local" both become the machine name; a null
        // address becomes an empty string.
        if (serverHost.ToUpperInvariant() == "LOCAL")
        {
            //si on gère pas cela l'websocket plante car il ne peut pas récupérer une HttpHost sur le serveur local
            serverHost = Environment.MachineName;
        }
        return serverHost;
    }
    public bool TryReconnect()
    {
        if (GrpcClient != null)
        {
            try
            {
                // Resets the handler, disposes the old client, then reconnects as the guest
                // account with empty strings, waiting at most 30 seconds.
                ClientMessageHandler.Initialize();

                ValueTask valueTask = GrpcClient.DisposeAsync(true);

                valueTask.ConfigureAwait(false);

                // Reconnection par défaut avec le compte invité
                ConnectToServer(GrpcClientConfiguration.BaseAddress, GrpcClientConfiguration.BasePort, LorroRixLogon.GuestLogon, String.Empty, String.Empty, false, GrpcClientConfiguration.BaseProxySettings).Wait(30000);

                // If the wait ran out, this returns whatever the connection state is at that
                // moment; any exception makes the method return false.
                return GrpcClient.IsConnected;
            }
            catch (Exception)
            {
            }
        }
        return false;
    }
    public void AskClientConnected()
    {
        try
        {
            SendWcfMsg(new WcfMsgGetAllConnectedClient());
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn(ex);
        }
    }
    public void AskDisconnectClients(List<Guid> clientsToDisconnect)
    {
        try
        {
            // A null or empty list sends nothing.
            if (!clientsToDisconnect.IsNullOrEmpty())
            {
                SendWcfMsg(new WcfMsgDisconnectClients(clientsToDisconnect.ToArray()));
            }
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn(ex);
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected override void CreateGrpcClientInstance()
    {
        if (GrpcClient != null)
        {
            // Detaches from the old client so its connection loss no longer reaches this service.
            GrpcClient.ConnexionLosted -= ClientConnexionLosted;
        }

        //Attention la configuration du port du client grpc se fait par une configuration dans une classe qui hérite de ClientGrpcClientFactory
        //Cela permet de spécifier le port en memmoire (en local) ou appel a un port atom
        string clientFactoryKey = IsLocalMode ? LorroRix.StaticData.LabelComponant.IGrpcClientFactoryLocal : LorroRix.StaticData.LabelComponant.IGrpcClientFactoryRemote;

        // The key selects the local (in-memory) or remote factory registered in the kernel.
        IGrpcClientFactory grpcClientFactory = Atom.Mvp.MvpKernel.GetInstance().Kernel.Resolve<IGrpcClientFactory>(clientFactoryKey);

        // The new client shares the same message handler as before.
        GrpcClient = new LorroRixClientDuplex(grpcClientFactory.GetGrpcClientForService<IDuplexService>(), ClientMessageHandler);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                if (sendMessageWaitingPopup != null)
                {
                    sendMessageWaitingPopup.Dispose();
                }
                ReleaseEventHandlers();
            }

            disposed = true;
        }
    }

    protected override void ClientConnexionLosted(object sender, Atom.Network.Rpc.ClientEventArgs e)
    {
        Logger.Warn("ClientConnexionLosted()");

        //on peut notifier l'utilisateur mais il faut faire attention car lors du replay de la base en locale cela spam fortement 
        if (!LorroRix.Client.ObjectData.Helpers.DatabaseSwappingScope.IsSwappingDatabase)
        {
            this.SendMvpMsg(Atom.Mvp.MvpLabelMsg.ClientDisconnected, null);  //Notification de la déconnexion
        }
    }

}

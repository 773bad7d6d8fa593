/*
 * Drives the connection window. Refresh loads the saved server addresses, last address, port and
 * mode from an XML file under local app data. The start command checks the input and connects
 * through the server-initialisation and RPC services, and the result arrives later as a
 * ConnectionEnded or ConnectionError MVP message. On success the current address, port and mode
 * are written back to the same file and the view closes. Address edits made with the Delete and
 * Enter keys stay in memory until that write.
 */
using System.IO;
using System.Windows.Input;
using Atom.Core;
using Atom.Core.Data;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.StaticData;
using System.Collections.ObjectModel;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Helpers;
using LorroRix.StaticData;

namespace LorroRix.Client.Presenter;

public class PresenterConnection : PresenterBaseWpf<IViewConnection>
{
    #region Fields

    private readonly IServiceRpcClient rpcClient;
    private readonly IServiceInitalizeServer srvInitServer;
    /// <summary>
    /// Placeholder values. Start replaces both from the saved or default connection settings.
    /// </summary>
    private int serverPort = 6000;
    private string serverAddress = "localhost";
    private EConnectionMode connectionMode;
    private ObservableCollection<string> serverAddresses = new();
    private ConnectionConfig connectionConfig = new();
    /// <summary>
    /// Set by Start and reused by the parameterless AddRemoveItem when saving, so Start must have
    /// run before a successful connection is saved.
    /// </summary>
    private string connectionFilePath;
    private bool isConnecting;
    private string connectionFolderPath = string.Empty;
    private string statusMessage;
    private bool isError;
    private string numeroVersion;
    private string editText;
    private bool isServerModeAllowed;
    private bool isRemoteModeAllowed;

    #endregion

    #region Constructor

    public PresenterConnection(IViewConnection aView, IServiceRpcClient wcfClient, IServiceInitalizeServer srvInitServer) : base(aView)
    {
        this.rpcClient = wcfClient;
        this.srvInitServer = srvInitServer;
        string version = AtomAssemblyInfo.AssemblyVersion;
        this.numeroVersion = $"v{version} @ SelraLia 2023";
        // Registers for the two outcome messages, so results of a connection attempt reach
        // OnMvpMsgreceived.
        this.SubscribeMvpMsg(LorroRix.Client.ObjectData.PersistenceData.Message.ConnectionEnded, MsgPriority.Normal);
        this.SubscribeMvpMsg(LorroRix.Client.ObjectData.PersistenceData.Message.ConnectionError, MsgPriority.Normal);
    }

    #endregion

    #region Public properties

    public EConnectionMode ConnectionModeSelected
    {
        get => connectionMode;
        set
        {
            connectionMode = value;
            OnPropertyChanged(nameof(ConnectionModeSelected));

            // Also runs when Start restores a ClientServer mode, which replaces the last saved
            // address with localhost.
            if (value == EConnectionMode.ClientServer)
            {
                ServerAddress = "localhost";
            }
        }
    }

    public bool IsConnecting
    {
        get { return isConnecting; }
        set
        {
            isConnecting = value;
            OnPropertyChanged(nameof(IsConnecting));
        }
    }

    public int ServerPort
    {
        get => serverPort;
        set
        {
            serverPort = value;
            OnPropertyChanged(nameof(ServerPort));
        }
    }

    public string ServerAddress
    {
        get { return serverAddress; }
        set
        {
            serverAddress = value;
            OnPropertyChanged(nameof(ServerAddress));
        }
    }

    public string EditText { get => editText; set => editText = value; }

    public ObservableCollection<string> ServerAddresses
    {
        get => serverAddresses;
        set
        {
            serverAddresses = value;
            OnPropertyChanged(nameof(ServerAddresses));
        }
    }

    public string StatusMessage
    {
        get { return statusMessage; }
        set
        {
            statusMessage = value;
            OnPropertyChanged(nameof(StatusMessage));
        }
    }

    public bool IsError
    {
        get { return isError; }
        set
        {
            isError = value;
            OnPropertyChanged(nameof(IsError));
        }
    }

    public string NumeroVersion { get => numeroVersion; set => numeroVersion = value; }

    public bool IsServerModeAllowed
    {
        get => isServerModeAllowed;
        set
        {
            isServerModeAllowed = value;
            OnPropertyChanged(nameof(IsServerModeAllowed));
        }
    }

    public bool IsRemoteModeAllowed
    {
        get => isRemoteModeAllowed;
        set
        {
            isRemoteModeAllowed = value;
            OnPropertyChanged(nameof(IsRemoteModeAllowed));
        }
    }

    /// <summary>
    /// Start uses this value directly as the connection file path. When it is empty, the Connection
    /// entry under local app data is used.
    /// </summary>
    protected string ConnectionFolderPath
    {
        get
        {
            if (string.IsNullOrEmpty(connectionFolderPath))
            {
                return PathTools.GetApplicationLocalAppDataPath("Connection", false);
            }

            return connectionFolderPath;
        }

        set => connectionFolderPath = value;
    }

    /// <summary>
    /// Each read builds a new command. It runs Connect and is disabled while a connection attempt
    /// is in progress.
    /// </summary>
    public ICommand CmdStart => new RelayCommand(Start, CanMonitor);

    public ICommand CmdAddRemoveValue => new RelayCommand(AddRemoveItem);

    #endregion

    #region Overriden Methods

    public override void Refresh()
    {
        base.Refresh();
        // Only reloads the saved settings and permissions; the overload without an argument does
        // not connect.
        Start();
    }

    public override void OnMvpMsgreceived(string message, object args)
    {
        try
        {
            switch (message)
            {
                case LorroRix.Client.ObjectData.PersistenceData.Message.ConnectionEnded:
                    StatusMessage = "connected";
                    ((IViewBaseWpf)View).CanShutDownApp = false;
                    // The only place the address, port and mode are written to disk, so they are
                    // kept only after a successful connection.
                    AddRemoveItem();
                    this.IsConnecting = false;
                    CloseView();
                    break;

                case LorroRix.Client.ObjectData.PersistenceData.Message.ConnectionError:
                    IsError = true;
                    // A null args would throw here. That exception is caught below and logged, and
                    // IsConnecting then stays true.
                    StatusMessage = args.ToString();
                    this.IsConnecting = false;
                    break;
            }
        }
        catch (Exception ex)
        {
            Logger.Warn("ExceptionHasOccured" + ex.Message);
        }
    }

    #endregion

    #region Event Handlers

    private void Start()
    {
        this.connectionFilePath = ConnectionFolderPath;

        // When the file is missing, the existing connectionConfig is kept: a new one on the first
        // call, or the previous one later.
        if (File.Exists(this.connectionFilePath))
        {
            FileXml<ConnectionConfig> connectionFile = new(false);
            connectionFile.FilePath = this.connectionFilePath;
            this.connectionConfig = connectionFile.Read();
        }

        if (this.connectionConfig == null)
        {
            this.connectionConfig = new ConnectionConfig();
        }

        if (this.connectionConfig.ListServerAddress.IsNullOrEmpty())
        {
            // Guarantees that localhost is always offered as an address.
            this.connectionConfig.ListServerAddress.Add("localhost");
        }

        this.ServerAddresses = new ObservableCollection<string>(this.connectionConfig.ListServerAddress);
        this.ServerAddress = this.connectionConfig.LastServerAdress;
        // Set after ServerAddress, so a restored ClientServer mode overwrites the loaded address
        // with localhost.
        this.ConnectionModeSelected = this.connectionConfig.ConnectionMode;

        // ClientServer prefers the server's own configured port. For example, a saved
        // LastServerPort of 6100 and a server file with WcfPortServer 7000 give ServerPort 7000;
        // without that file, 6100 is used.
        if (ConnectionModeSelected == EConnectionMode.ClientServer)
        {
            LorroRixConfig? serverConfig = null;
            string serverConfigPath = PathTools.GetApplicationLocalAppDataPath("\\Server\\Config\\ServerConfig.xml", false);

            if (File.Exists(serverConfigPath))
            {
                FileXml<LorroRixConfig> serverConfigFile = new(false);
                serverConfigFile.FilePath = serverConfigPath;
                serverConfig = serverConfigFile.Read();
            }

            if (serverConfig is null)
            {
                this.ServerPort = this.connectionConfig.LastServerPort;
            }
            else
            {
                this.ServerPort = serverConfig.WcfPortServer;
            }
        }
        else
        {
            this.ServerPort = this.connectionConfig.LastServerPort;
        }

        if (!LicenseInformation.Instance.GetPermission(LorroRixPermissions.Core_RemotingMode))
        {
            IsRemoteModeAllowed = false;
            IsServerModeAllowed = false;
            // Assigned to the field, so no change notification is raised. Connect reads the field
            // and therefore uses StandAlone.
            this.connectionMode = EConnectionMode.StandAlone;
        }
        else
        {
            IsRemoteModeAllowed = true;
            IsServerModeAllowed = true;
        }
    }

    private void AddRemoveItem()
    {
        // In Remote mode this may already hold the typed text, because Connect writes EditText
        // into the field.
        string address = this.serverAddress;

        if (!this.connectionConfig.ListServerAddress.Contains(address))
        {
            this.connectionConfig.ListServerAddress.Add(address);
        }

        this.connectionConfig.LastServerAdress = address;
        this.connectionConfig.LastServerPort = this.serverPort;
        this.connectionConfig.ConnectionMode = this.connectionMode;
        FileInfo fileInfo = new(this.connectionFilePath);

        // Creates the missing folder so that the XML write has a directory to go into.
        if (!fileInfo.Exists && fileInfo.Directory != null && !fileInfo.Directory.Exists)
        {
            fileInfo.Directory.Create();
        }

        FileXml<ConnectionConfig> connectionFile = new(false);
        connectionFile.FilePath = this.connectionFilePath;
        connectionFile.Write(this.connectionConfig);
    }

    private void Connect()
    {
        IsError = false;
        StatusMessage = "Connecting";
        // The mode is handed to the RPC client before any checks, so it is set even when a check
        // below returns early.
        rpcClient.ConnectionMode = connectionMode;

        switch (connectionMode)
        {
            case EConnectionMode.Remote:
                if (ServerPort == 0)
                {
                    IsError = true;
                    StatusMessage = "NotConnected";
                    this.IsConnecting = false;

                    return;
                }

                // Typed text that differs replaces the selected address. It is written to the
                // field, so the view is not notified.
                if (!string.IsNullOrEmpty(EditText) && this.serverAddress != EditText)
                {
                    this.serverAddress = EditText;
                }

                if (string.IsNullOrEmpty(ServerAddress))
                {
                    IsError = true;
                    StatusMessage = "noConnectionAdressSelected";
                    this.IsConnecting = false;

                    return;
                }

                goto default;

            case EConnectionMode.ClientServer:
                if (ServerPort == 0)
                {
                    IsError = true;
                    StatusMessage = "NotConnected";
                    this.IsConnecting = false;

                    return;
                }

                goto default;

            // StandAlone, and any mode not listed above, skips the port and address checks.
            default:
                this.IsConnecting = true;

                try
                {
                    StatusMessage = "Connecting";
                    // Server components are initialised first, and UpdateStatusMsg receives their
                    // progress text. The "connected" text is set before ConnectToServer runs, and
                    // the final outcome comes through the MVP messages.
                    srvInitServer.InitializeServerComponents(connectionMode, ServerPort, UpdateStatusMsg);
                    StatusMessage = "connected";
                    // IsConnecting stays true after a normal return. It is cleared by the
                    // ConnectionEnded or ConnectionError handler.
                    rpcClient.ConnectToServer(ServerAddress, ServerPort, "StandardUser");
                }
                catch (Exception ex)
                {
                    // Any exception from either call is shown to the user and clears IsConnecting,
                    // so a new attempt can start.
                    StatusMessage = ex.Message;
                    IsError = true;
                    this.IsConnecting = false;
                }

                break;
        }
    }

    private void Start(object o)
    {
        Connect();
    }

    private bool CanMonitor(object o)
    {
        return !this.isConnecting;
    }

    private void AddRemoveItem(object o)
    {
        // The argument is cast to KeyEventArgs, so the command must be bound to a key event.
        KeyEventArgs e = o as KeyEventArgs;

        if (e.Key == Key.Delete)
        {
            if (!string.IsNullOrEmpty(ServerAddress))
            {
                // Deleting localhost is refused, which keeps the default entry in the list.
                if (ServerAddress.Equals("localhost", StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }

                if (this.connectionConfig.ListServerAddress.Contains(ServerAddress))
                {
                    // Removed from both the stored list and the displayed list so the two stay in
                    // step.
                    this.connectionConfig.ListServerAddress.Remove(ServerAddress);
                    ServerAddresses.Remove(ServerAddress);
                }
            }
        }
        else if (e.Key == Key.Enter)
        {
            if (!string.IsNullOrEmpty(EditText))
            {
                // The trimmed text is compared, so an entry that differs only by surrounding
                // spaces is not added twice.
                string newAddress = EditText.Trim();

                if (!this.connectionConfig.ListServerAddress.Contains(newAddress))
                {
                    this.connectionConfig.ListServerAddress.Add(newAddress);
                    ServerAddresses.Add(newAddress);
                }
            }
        }
    }

    private void UpdateStatusMsg(string msg)
    {
        ((IViewBaseWpf)this.View)?.ViewDispatcher?.Invoke(() => StatusMessage = msg);
    }

    #endregion
}

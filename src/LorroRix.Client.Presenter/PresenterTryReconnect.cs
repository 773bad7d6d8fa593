/*
 * Shows a reconnection countdown and retries the RPC connection when it reaches zero or when the
 * user asks. A one-second System.Timers.Timer counts ticks in _elapsedSeconds; the tenth tick, or
 * the command through a background task, calls TryReconnect, which an interlocked flag limits to
 * one attempt at a time. A successful reconnect reloads server data, broadcasts
 * RefreshAfterReconnection and closes the window if the client is connected; otherwise the
 * countdown restarts from 10. Once a context refresh message arrives, reconnect attempts and the
 * close-app command do nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;

namespace LorroRix.Client.Presenter;

public class PresenterTryReconnect : PresenterBaseWpf<IViewTryReconnect>, IPresenterTryReconnect
{
    #region Fields

    private readonly IServiceRpcClient _srvRpcClient;
    private readonly IServiceContextSelector _srvCtxSelector;
    private bool _isContextRefreshed;
    private int _elapsedSeconds;
    private System.Timers.Timer _countDownTimer;
    private string _countDownText = "15";
    private bool _buttonEnabled = true;

    private ICommand _cmdTryReconnect;
    private ICommand _cmdCloseApp;

    /// <summary>
    /// 0 when idle and 1 while an attempt runs; it is swapped with Interlocked because the timer
    /// thread and a Task.Run thread can both call TryReconnect.
    /// </summary>
    private int _isReconnecting;

    #endregion


    #region Properties

    public string CountDownText
    {
        get => _countDownText;
        set
        {
            _countDownText = value;
            OnPropertyChanged(nameof(CountDownText));
        }
    }

    public bool ButtonEnabled
    {
        get => _buttonEnabled;
        set
        {
            _buttonEnabled = value;
            OnPropertyChanged(nameof(ButtonEnabled));
        }
    }

    #endregion

    #region Commands

    public ICommand CmdTryReconnect => _cmdTryReconnect ??= new RelayCommand(ExecuteTryReconnect);

    public ICommand CmdCloseApp => _cmdCloseApp ??= new RelayCommand(ExecuteCloseApp);

    #endregion

    #region Constructors

    public PresenterTryReconnect(IViewTryReconnect aView, IServiceRpcClient serviceWcf,
        IServiceContextSelector srvCtxSelector) : base(aView)
    {
        _srvRpcClient = serviceWcf;
        _srvCtxSelector = srvCtxSelector;
        _elapsedSeconds = 0;
        // Elapsed fires every second on a thread-pool thread, not the UI thread.
        _countDownTimer = new System.Timers.Timer(1000);
        _countDownTimer.Elapsed += OnCountDownElapsed;

        SubscribeMvpMsg(ModelMetier.LorroRixClientModel.SrvContextSelectorRefreshed, MsgPriority.Normal);
    }

    #endregion

    #region Loading / Refresh

    public override void Refresh()
    {
        base.Refresh();
        ViewAskStartCountDown();
    }

    public override void OnMvpMsgreceived(string message, object args)
    {
        if (message == ModelMetier.LorroRixClientModel.SrvContextSelectorRefreshed)
        {
            _isContextRefreshed = true;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Starts the timer without resetting _elapsedSeconds; only RestartCountDown sets it back to 0.
    /// </summary>
    public void ViewAskStartCountDown()
    {
        CountDownText = $"{Math.Max(0, 10)} seconds left before reconnection attempt...";
        _countDownTimer.Start();
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (_countDownTimer != null)
        {
            _countDownTimer.Close();
            _countDownTimer.Dispose();
        }
    }

    private void AskReconnect()
    {
        if (!Network.IsNetworkAvailable())
        {
            CountDownText = "Unable to reconnect, no network detected...";
            return;
        }

        // Task.Run keeps the blocking reconnect off the thread that executed the command.
        Task.Run(() => TryReconnect());
    }

    private void OnCountDownElapsed(object sender, ElapsedEventArgs e)
    {
        // A tick without network does not count toward the ten.
        if (!Network.IsNetworkAvailable())
        {
            CountDownText = "Unable to reconnect, no network detected...";
            return;
        }

        // The attempt fires only when the count is exactly 10; later ticks, such as after
        // TryReconnect returns early, make 10 - _elapsedSeconds negative, which Math.Max shows as
        // 0.
        if (++_elapsedSeconds == 10)
        {
            TryReconnect();
            return;
        }

        CountDownText = $"{Math.Max(0, 10 - _elapsedSeconds)} seconds left before reconnection attempt...";
    }

    private void RestartCountDown()
    {
        _elapsedSeconds = 0;
        CountDownText = $"{10} seconds left before reconnection attempt...";
        _countDownTimer.Start();
    }

    private void TryReconnect()
    {
        if (_isContextRefreshed)
        {
            return;
        }

        if (Interlocked.CompareExchange(ref _isReconnecting, 1, 0) != 0)
        {
            return;
        }

        try
        {
            {
                ButtonEnabled = false;
                // Stopping the timer keeps ticks from counting during the attempt;
                // RestartCountDown resets the count and starts the timer again.
                _countDownTimer.Stop();
                CountDownText = "Attempting reconnection...";
                if (_srvRpcClient.TryReconnect())
                {
                    _srvCtxSelector.LoadDataFromServer();
                    SendMvpMsg(StaticData.LabelMvpMsg.RefreshAfterReconnection, null);
                    if (_srvRpcClient.IsClientConnected)
                    {
                        View?.CloseWindow();
                    }
                    else
                    {
                        RestartCountDown();
                    }
                }
                else
                    RestartCountDown();
            }
        }
        finally
        {
            Interlocked.Exchange(ref _isReconnecting, 0);
            // The button is re-enabled only while disconnected, after the flag is cleared so that
            // a new attempt can start.
            if (!_srvRpcClient.IsClientConnected)
            {
                ButtonEnabled = true;
            }
        }
    }

    private void ExecuteTryReconnect(object parameter)
    {
        AskReconnect();
    }

    private void ExecuteCloseApp(object parameter)
    {
        if (!_isContextRefreshed)
        {
            ViewManager.MainPresenter.CloseView();
        }
    }

    #endregion
}

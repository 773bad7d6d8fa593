/*
 * Lists the clients reported by the RPC client service and lets the user disconnect some of them.
 * Refresh clears the selection and asks the service for the list; the answer arrives later as
 * MSG_CONNECTEDCLIENTS, and then Clients is rebuilt from the service's connected-client manager.
 * The disconnect command runs on a worker task, sends the selected ids except this client's own,
 * and clears the selection afterwards.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using static LorroRix.Client.Presenter.PresenterMsg;

namespace LorroRix.Client.Presenter
{
    public class PresenterClientConnected : PresenterBaseWpf<IViewClientConnected>
    {
        private readonly IServiceRpcClient _srvClient;

        private ObservableCollection<ClientConnectedViewModel>? _clients;
        private List<object>? _selectedClients;
        private ICommand? _cmdRefresh;
        private ICommand? _cmdDisconnect;

        public PresenterClientConnected(IViewClientConnected aView,
            IServiceRpcClient srvClient) : base(aView)
        {
            _srvClient = srvClient;

            SubscribeMvpMsg(MSG_CONNECTEDCLIENTS, MsgPriority.Normal);
        }

        public ObservableCollection<ClientConnectedViewModel>? Clients
        {
            get { return _clients; }
            set
            {
                _clients = value;
                OnPropertyChanged(nameof(Clients));
            }
        }

        public List<object>? SelectedClients
        {
            get { return _selectedClients; }
            set
            {
                _selectedClients = value;
                OnPropertyChanged(nameof(SelectedClients));
            }
        }

        public ICommand CmdRefresh
        {
            get { return _cmdRefresh ??= new RelayCommand(CmdRefreshExecute); }
        }

        public ICommand CmdDisconnect
        {
            get { return _cmdDisconnect ??= new RelayCommand(CmdDisconnectExecute); }
        }


        public override void Refresh()
        {
            // The field is assigned directly, so clearing the selection here raises no
            // PropertyChanged.
            _selectedClients = new List<object>();
            _srvClient.AskClientConnected();
        }

        public override void OnMvpMsgreceived(string message, object? args)
        {
            if (message == MSG_CONNECTEDCLIENTS)
            {
                var connectedClients = _srvClient.ConnectedClientMgr!.GetValue()!.ToArray();
                if (connectedClients != null)
                {
                    // The whole collection is replaced with a new one rather than edited item by
                    // item, so the view gets one Clients change per answer.
                    Clients = new ObservableCollection<ClientConnectedViewModel>(connectedClients.Select(c => new ClientConnectedViewModel(c)));
                }
                else
                {
                    Clients = new ObservableCollection<ClientConnectedViewModel>();
                }
            }
        }

        #region Commands

        private async void CmdRefreshExecute(object? obj)
        {
            // Runs Refresh on a worker task, so the request to the service does not block the UI
            // thread.
            await Task.Run(Refresh);
        }

        private async void CmdDisconnectExecute(object? obj)
        {
            await Task.Run(() =>
            {
                var clientToDisconnect = new List<Guid>();
                if (!SelectedClients.IsNullOrEmpty())
                {
                    // Every selected item must be a Guid, since each one is cast when enumerated.
                    foreach (Guid id in SelectedClients!)
                    {
                        // This client's own id is skipped, so the user cannot disconnect the
                        // session that is sending the request.
                        if (id != _srvClient.ClientInfo.IdClient)
                        {
                            clientToDisconnect.Add(id);
                        }
                    }
                }

                // Asking to disconnect targeted clients
                if (!clientToDisconnect.IsNullOrEmpty())
                {
                    // The service is called only when at least one id remains after filtering.
                    _srvClient.AskDisconnectClients(clientToDisconnect);
                }

                // The selection is reset through the property so the view is notified, even when
                // nothing was sent.
                SelectedClients = new List<object>();
            });
        }

        #endregion
    }
}

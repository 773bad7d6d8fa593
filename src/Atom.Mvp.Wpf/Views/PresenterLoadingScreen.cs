/*
 * Drives a loading window from MVP messages. It tracks open waits by Guid, shows text and an
 * optional percentage, and closes the view when the last wait ends. Each incoming message is
 * handled on its own thread-pool task. Closing is marshalled to the view's dispatcher, with one
 * delayed retry for a known close failure.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Atom.Mvp.Wpf.Views.Interfaces;

namespace Atom.Mvp.Wpf.Views
{
    public sealed class PresenterLoadingScreen : PresenterBaseWpf<IViewLoadingScreen>
    {
        /// <summary>
        /// Guards _listWaitingMsg, because several message tasks may run at once.
        /// </summary>
        private object _lock = new object();
        private string _message = "Loading...";
        /// <summary>
        /// Ids of waits that have started and not yet ended; the same id is never stored twice.
        /// </summary>
        private readonly List<Guid> _listWaitingMsg;
        private int _value;
        private bool _isIndeterminate;

        public PresenterLoadingScreen(IViewLoadingScreen view) : base(view)
        {
            // The bar starts with no set value and only switches to a fixed value once a
            // WaitingPourcent message arrives.
            IsIndeterminate = true;
            _listWaitingMsg = new List<Guid>();

            SubscribeMvpMsg("WaitingStart", MsgPriority.Major);
            SubscribeMvpMsg("WaitingMessage", MsgPriority.Major);
            SubscribeMvpMsg("LoadingMessage", MsgPriority.Major);
            SubscribeMvpMsg("WaitingPourcent", MsgPriority.Major);
            SubscribeMvpMsg("WaitingEnd", MsgPriority.Major);
            SubscribeMvpMsg("ApplicationClosing", MsgPriority.Major);
        }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        public bool IsIndeterminate
        {
            get
            {
                return _isIndeterminate;
            }
            set
            {
                _isIndeterminate = value;
                OnPropertyChanged("IsIndeterminate");
            }
        }

        public int Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        public override void Refresh()
        {
            // Param is read with "as string", so a non-string Param sets Message to null.
            if (Param != null)
            {
                Message = Param as string;
            }
        }

        /// <summary>
        /// Fonction appelee lorsque l'on recoit un message MVP
        /// </summary>
        /// <param name="message">Le nom du message</param>
        /// <param name="args">Les arguments en lecture seule</param>
        public override void OnMvpMsgreceived(string message, object args)
        {
            // The task is not awaited, so this returns at once, and two messages sent in a row are
            // not guaranteed to be handled in order.
            var task = Task.Factory.StartNew(() =>
            {
                try
                {
                    switch (message)
                    {
                        case "WaitingStart":
                            // Arguments of the wrong type are ignored for every message.
                            if (args is Guid)
                            {
                                lock (_lock)
                                {
                                    var guid = (Guid)args;
                                    if (!_listWaitingMsg.Contains(guid))
                                    {
                                        _listWaitingMsg.Add(guid);
                                    }
                                }
                            }

                            break;

                        case "WaitingMessage":
                        case "LoadingMessage":
                            if (args is string)
                            {
                                Message = (string)args;
                            }

                            break;
                        case "WaitingPourcent":
                            if (args is int)
                            {
                                // Any integer is taken as is; the bar becomes determinate and
                                // never goes back to indeterminate here.
                                IsIndeterminate = false;
                                Value = (int)args;
                            }

                            break;
                        case "WaitingEnd":
                            if (args is Guid)
                            {
                                lock (_lock)
                                {
                                    var guid = (Guid)args;
                                    if (_listWaitingMsg.Contains(guid))
                                    {
                                        _listWaitingMsg.Remove(guid);
                                    }
                                    //C'est le message de fin de SplashScreen ou sans identifiant specifi ou il n'y a plus de demarage en cours
                                    if (_listWaitingMsg.Count == 0 || guid == Guid.Empty)
                                    {
                                        try
                                        {
                                            // Send priority runs the close ahead of other pending
                                            // dispatcher work; Invoke blocks this worker task
                                            // until the close finishes.
                                            View.ViewDispatcher.Invoke(CloseView, DispatcherPriority.Send);
                                        }
                                        catch (InvalidOperationException ex)
                                        {
                                            // si la closeview apparait pendant un dialog, on reporte la fermeture. 
                                            Logger.Warn("PresenterLoadingScreen error closeView.");
                                            // Only this error is retried, once, after 500 ms; a
                                            // second failure is caught by the outer handler and
                                            // logged.
                                            if (ex.Message != null && ex.Message.Contains("Close") && ex.Message.Contains("CreateHandle"))
                                            {
                                                Thread.Sleep(500);
                                                View.ViewDispatcher.Invoke(CloseView, DispatcherPriority.Send);
                                            }
                                        }
                                    }
                                }
                            }


                            break;
                        case "ApplicationClosing":
                            try
                            {
                                // Closes regardless of any waits still listed.
                                View.ViewDispatcher.Invoke(CloseView, DispatcherPriority.Send);
                            }
                            catch (InvalidOperationException ex)
                            {
                                // si la closeview apparait pendant un dialog, on reporte la fermeture. 
                                Logger.Warn("PresenterLoadingScreen error closeView.");
                                if (ex.Message != null && ex.Message.Contains("Close") && ex.Message.Contains("CreateHandle"))
                                {
                                    Thread.Sleep(500);
                                    View.ViewDispatcher.Invoke(CloseView, DispatcherPriority.Send);
                                }
                            }

                            break;

                    }
                }
                catch (Exception ex)
                {
                    // Any error is logged as a warning and not rethrown, since nothing awaits the
                    // task.
                    Logger.Warn("PresenterLoadingScreen error " + ex.Message);
                }
            });
        }
    }
}

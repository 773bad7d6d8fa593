/*
 * Shows notifications received as "NotificationMessage" MVP messages or as the view's Param. Each
 * is inserted on the view's dispatcher at the top of the list, selected, and the view is made
 * visible.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Atom.Mvp.Wpf.Views.Interfaces;

namespace Atom.Mvp.Wpf.Views
{
    public class PresenterNotification : PresenterBaseWpf<IViewNotification>
    {
        private readonly ObservableCollection<NotificationItem> _notifications;

        private NotificationItem _selectedNotification;

        /// <summary>
        /// Ensures Param is added only on the first Refresh, so later refreshes do not add it
        /// again.
        /// </summary>
        private volatile bool _isFirstCall = true;

        public PresenterNotification(IViewNotification view)
            : base(view)
        {
            _notifications = new ObservableCollection<NotificationItem>();

            SubscribeMvpMsg("NotificationMessage", MsgPriority.After);
        }

        public ObservableCollection<NotificationItem> Notifications
        {
            get { return _notifications; }
        }

        public NotificationItem SelectedNotification
        {
            get { return _selectedNotification; }
            set
            {
                _selectedNotification = value;
                OnPropertyChanged("SelectedNotification");
            }
        }

        public override void Refresh()
        {
            try
            {
                base.Refresh();

                if (Param != null && _isFirstCall)
                {
                    // Queued at Background priority on the view's thread, like message-driven
                    // adds.
                    View.ViewDispatcher.BeginInvoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback((AddNotification)), Param);
                    _isFirstCall = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
        }


        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                // Args that are not a NotificationItem reach AddNotification and are dropped
                // there.
                if (!string.IsNullOrEmpty(message) && message == "NotificationMessage" && View != null)
                {
                    View.ViewDispatcher.BeginInvoke(DispatcherPriority.Background,
                        new DispatcherOperationCallback((AddNotification)), args);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
        }

        private object AddNotification(object args)
        {
            try
            {
                var item = args as NotificationItem;

                if (item == null)
                {
                    return null;
                }

                // Index 0 keeps the newest notification first.
                Notifications?.Insert(0, item);
                SelectedNotification = item;
                View?.SetVisible();
                return null;
            }
            catch (Exception ex)
            {
                Logger.Warn("AddNotification error : " + ex.Message);
                return null;
            }
        }
    }
}

using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace Atom.Mvp.Wpf
{
    /// <summary>
    /// Observable collection that can be changed from any thread: its change events are raised on
    /// the context of the thread that built it (the UI thread for a presenter). Between
    /// BeginUpdate and EndUpdate no event is raised; EndUpdate then sends one reset.
    /// </summary>
    public class CrossThreadObservableCollection<T> : ObservableCollection<T>
    {
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;
        private bool _isUpdating;

        public void BeginUpdate()
        {
            _isUpdating = true;
        }

        /// <summary>
        /// Raises the events again; with notifyReset, bindings reload the whole collection.
        /// </summary>
        public void EndUpdate(bool notifyReset = true)
        {
            _isUpdating = false;
            if (notifyReset)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_isUpdating)
                return;
            if (_syncContext == null || SynchronizationContext.Current == _syncContext)
                base.OnCollectionChanged(e);
            else
                _syncContext.Send(_ => base.OnCollectionChanged(e), null);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (_isUpdating)
                return;
            if (_syncContext == null || SynchronizationContext.Current == _syncContext)
                base.OnPropertyChanged(e);
            else
                _syncContext.Send(_ => base.OnPropertyChanged(e), null);
        }
    }
}

using Atom.Core;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Atom.Mvp.Wpf
{
    /// <summary>
    /// Base ViewModel
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IViewModelBase
    {
        /// <summary>
        /// True if you have to call OnPropertyChanged
        /// </summary>
        private bool _usePropertyChanged = true;

        /// <summary>
        /// NotifyChanged event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// If it is set, invoke PropertyChanged from the UI thread
        /// </summary>
        [Browsable(false)]
        public virtual Dispatcher SyncContext { get; set; }

        /// <summary>
        /// If it is true, use Dispatcher.InvokeAsync instead of Dispatcher.Invoke, it can be useful if a
        /// deadlock occurs, for example it is better not to use Dispatcher.Invoke if the main dispatcher
        /// is stopped for a long time because the caller thread will be also waiting a long time.
        /// </summary>
        [Browsable(false)]
        public virtual bool UseAsyncMode { get; set; }

        /// <summary>
        /// Your propery can match that display name
        /// </summary>
        [Browsable(false)]
        public string DisplayName { get; protected set; }

        /// <summary>
        /// Generate an Exception in DEBUG mode if a property is not found in the object
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        protected ViewModelBase()
        {
        }

        /// <summary>
        /// Warns the developer if this object does not have a public property with
        /// the specified name. This method does not exist in a Release build.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName; 

                // ThrowOnInvalidPropertyName turns the failure into an exception. Otherwise
                // Debug.Fail asserts. Calls to this method are removed from non-DEBUG builds by
                // the Conditional attribute.
                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
                else
                    Debug.Fail(msg);
            }
        }

        /// <summary>
        /// Send a property changed notification, even when OnPropertyChanged is suspended
        /// </summary>
        public void SendPropertyChanged(string prop)
        {
            // Unlike OnPropertyChanged, this ignores BeginUpdate and always notifies when there
            // are subscribers.
            if (PropertyChanged == null)
            {
                return;
            }

            if (this.SyncContext != null)
            {
                // InvokeAsync returns before the handlers run. Invoke returns only after they have
                // finished, and runs inline when already on the dispatcher thread.
                if (this.UseAsyncMode)
                {
                    var handler = PropertyChanged;
                    this.SyncContext.InvokeAsync(() =>
                    {
                        handler(this, new PropertyChangedEventArgs(prop));
                    });
                }
                else
                {
                    this.SyncContext.Invoke(() =>
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(prop));
                    });
                }
            }
            else
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Stop calling OnPropertyChanged
        /// You must call EndUpdate in order to restore OnPropertyChanged
        /// </summary>
        public void BeginUpdate()
        {
            // The flag is not counted: with nested BeginUpdate calls, the first EndUpdate
            // re-enables notifications. Changes made while suspended are dropped, not queued.
            _usePropertyChanged = false;
        }

        /// <summary>
        /// Continue calling OnPropertyChanged
        /// </summary>
        public void EndUpdate()
        {
            _usePropertyChanged = true;
        }

        /// <summary>
        /// Automatically called by the framework when the view has finished to be disposed. So here you
        /// must not release the view neither the presenter, but clean data associated.
        /// </summary>
        public void Dispose()
        {
            // This only forwards to OnDispose. PropertyChanged subscribers are not removed.
            this.OnDispose();
        }

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        /// <param name="propertyName"></param>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // While suspended, the notification is lost rather than deferred.
            if (!_usePropertyChanged)
            {
                return;
            }

            // The local copy keeps the subscriber list fixed between the null check and the call,
            // and the queued async call uses the same copy.
            var handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                if (this.SyncContext != null)
                {
                    if (this.UseAsyncMode)
                    {
                        this.SyncContext.InvokeAsync(() =>
                        {
                            handler(this, e);
                        });
                    }
                    else
                    {
                        this.SyncContext.Invoke(() =>
                        {
                            handler(this, e);
                        });
                    }
                }
                else
                {
                    handler(this, e);
                }
            }
        }

        /// <summary>
        /// Automatically called by the framework when the view has finished to be disposed. So here you
        /// must not release the view neither the presenter, but clean data associated.
        /// <para>In order to not interfer with the framework, use the OnDispose and not
        /// the default Dispose method. Be carreful because when OnDispose is called the associated view may be already disposed</para>
        /// </summary>
        protected virtual void OnDispose()
        {
        }
    }
}

namespace Atom.Mvp.Wpf
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;

    /// <summary>
    /// Represents a base class for a presenter class that interacts with IViewBaseWpf.
    /// </summary>
    /// <typeparam name="T">The class type of IViewBaseWpf.</typeparam>
    public abstract class PresenterBaseWpf<T> : Presenter<T>, IPresenterBaseWpf where T : class, IViewBaseWpf
    {
        /// <summary>
        /// Written only on the view's dispatcher, through IsWorking.
        /// </summary>
        private bool _isWorking;

        /// <summary>
        /// Presenter constructor.
        /// </summary>
        /// <param name="aView">A view interface.</param>
        protected PresenterBaseWpf(T aView) : base(aView, false)
        {
            // Removed again in Dispose().
            View.Load += OnViewLoaded;
        }

        /// <summary>
        /// Presenter constructor.
        /// </summary>
        /// <param name="aView">A view interface.</param>
        protected PresenterBaseWpf(T aView, bool disableLicenceCheck) : base(aView, disableLicenceCheck)
        {
            View.Load += OnViewLoaded;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the CmdClose
        /// </summary>
        public ICommand CmdClose => new CommandViewModel("CmdClose", new RelayCommand(param => { CloseView(); })).Command;

        /// <summary>
        /// Gets the name of the presenter.
        /// </summary>
        public virtual string DisplayName { get; protected set; }

        /// <summary>
        /// Gets or sets the IsWorking flag.
        /// </summary>
        public bool IsWorking
        {
            get { return _isWorking; }
            set
            {
                // The assignment and the notification run synchronously on the view's dispatcher.
                // Bindings see the change on the UI thread, and the setter blocks until it has
                // been applied.
                View.ViewDispatcher.Invoke(new Action(() =>
                {
                    _isWorking = value;
                    OnPropertyChanged(nameof(IsWorking));
                }));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether an exception or assert
        /// should be raised when an invalid property name is passed
        /// to the <see cref="VerifyPropertyName"/> method. The default value 
        /// is false, but subclasses used by unit tests might override this value.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        /// <summary>
        /// Detaches the Load handler and does nothing when View is null.
        /// </summary>
        public void Dispose()
        {
            if (View != null)
            {
                View.Load -= OnViewLoaded;
            }
        }

        /// <summary>
        /// Warns the developer if this object does not have
        /// a public property with the specified name. This 
        /// method does not exist in a Release build.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,
            // public, instance property on this object.
            if (System.ComponentModel.TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                var msg = "Invalid property name: " + propertyName;

                // Without ThrowOnInvalidPropertyName an unknown name is ignored.
                // Conditional("DEBUG") removes calls to this method from other builds.
                if (ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        /// <summary>
        /// Fires the PropertyChanged event for the specified property.
        /// </summary>
        /// <param name="propertyName">The name of the changed property value.</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The delegate is copied first, so a handler removed on another thread between the
            // check and the call cannot lead to a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Event handlers
        /// <summary>
        /// Forwards the view's Load to the base presenter's view-ready check.
        /// </summary>
        private void OnViewLoaded(object sender, EventArgs e)
        {
            CheckAndExecuteOnViewReady();
        }
        #endregion Event handlers
    }
}

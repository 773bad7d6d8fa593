using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Atom.Mvp.Wpf
{
    /// <summary>
    /// Cross thread binding list
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CrossThreadBindingList<T> : BindingList<T>, ICrossThreadBindingList, INotifyPropertyChanged
    {
        /// <summary>
        /// Event to notify a property change
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Event to notify the item removed
        /// </summary>
        public event ItemRemovedEventHandler ItemRemoved;

        /// <summary>
        /// Handler to raise event when item is removed
        /// </summary>
        public delegate void ItemRemovedEventHandler(object sender, ItemRemovedEventArgs e);

        private bool _useAsyncMode;

        private bool _usePropertyChanged = true;

        /// <summary>
        /// Captures the context of the constructing thread. Built on the UI thread, change events
        /// are marshalled there. Built where Current is null, events are raised on whichever thread
        /// changes the list.
        /// </summary>
        private SynchronizationContext _syncContext = SynchronizationContext.Current;

        /// <summary>
        /// Constructor
        /// </summary>
        public CrossThreadBindingList() : base()
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="asyncMode">Async mode</param>
        public CrossThreadBindingList(bool asyncMode)
            : this()
        {
            this._useAsyncMode = asyncMode;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="asyncMode">Async mode</param>
        /// <param name="synchronizationContext">Synchronization context</param>
        public CrossThreadBindingList(bool asyncMode, SynchronizationContext synchronizationContext)
            : this(asyncMode)
        {
            // The given context replaces the captured one. Passing null turns off marshalling.
            this._syncContext = synchronizationContext;
        }

		/// <summary>
		/// SyncRoot getter
		/// </summary>
		/// <returns>Sync root instance</returns>
		public object SyncRoot => ((ICollection) this).SyncRoot;

		/// <summary>
		/// BeginUpdate implementation
		/// </summary>
		public void BeginUpdate()
        {
            // BeginUpdate also turns off BindingList's own ListChanged raising. Calls do not nest:
            // a single EndUpdate turns events back on.
            _usePropertyChanged = false;
            RaiseListChangedEvents = false;
        }

        /// <summary>
        /// EndUpdate implementation
        /// </summary>
        public void EndUpdate()
        {           
            _usePropertyChanged = true;
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// When object used as usual IPropertyChanged implementation,
        /// raises event usually
        /// </summary>
        /// <param name="propertyName"></param>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Property changes are raised on the caller's thread without marshalling, unlike list
            // changes.
            if (!this._usePropertyChanged)
            {
                return;
            }
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                PropertyChangedEventArgs pc = new PropertyChangedEventArgs(propertyName);
                propertyChanged(this, pc);
            }
        }

        /// <summary>
        /// Calls base OnAddingNew with marshalling and invokes properly with SendOrPost
        /// </summary>
        /// <param name="e">Add arguments</param>
        protected override void OnAddingNew(AddingNewEventArgs e)
        {
            if (this._syncContext == null)
            {
                this.BaseAddingNew(e);
                return;
            }
            // The new object must be set before returning, so Send is used in both modes. Send
            // blocks until the handler has finished.
            if (this._useAsyncMode)
            {
                this._syncContext.Send(a => this.BaseAddingNew(e), null);
            }
            else
            {
                this._syncContext.Send(a => this.BaseAddingNew(e), null);
            }
        }

        /// <summary>
        /// Calls base OnListChanged with marshalling
        /// </summary>
        /// <param name="e">List change arguments</param>
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            // Changes made during an update are dropped, not queued. A reset afterwards is the
            // only notice bindings get.
            if (!this._usePropertyChanged)
            {
                return;
            }
            if (_syncContext == null)
            {
                BaseListChanged(e);
                return;
            }
            if (_useAsyncMode)
			{
	            _syncContext.Post(a => BaseListChanged(e), null);
            }
            else
            {
                _syncContext.Send(a => BaseListChanged(e), null);
            }
        }

        /// <summary>
        /// Raises item removed event
        /// </summary>
        /// <param name="index"></param>
        protected override void RemoveItem(int index)
        {
            // The item is read before the base removal because the index no longer points to it
            // afterwards. ItemRemoved is raised on the calling thread, not marshalled.
            var item = this[index];

            base.RemoveItem(index);

            if (this.ItemRemoved != null)
            {
                this.ItemRemoved(this, new ItemRemovedEventArgs(item));
            }
        }

        /// <summary>
        /// Calls base OnListChanged
        /// </summary>
        private void BaseListChanged(ListChangedEventArgs e)
        {
            try
            {
                // Exceptions from ListChanged handlers stop here and do not reach the code that
                // changed the list.
                base.OnListChanged(e);
            }
            catch (Exception)
            {
                Debugger.Break();
            }
        }

        /// <summary>
        /// Calls base OnAddingNew
        /// </summary>
        /// <param name="e">Add arguments</param>
        private void BaseAddingNew(AddingNewEventArgs e)
        {
            try
            {
                base.OnAddingNew(e);
            }
            catch (Exception)
            {
                Debugger.Break();
            }
        }

        /// <summary>
        /// This routes the interface call to BindingList.ResetBindings. Its reset goes through
        /// OnListChanged, so it is also dropped during an update.
        /// </summary>
        void ICrossThreadBindingList.ResetBindings()
        {
            this.ResetBindings();
        }
    }
}

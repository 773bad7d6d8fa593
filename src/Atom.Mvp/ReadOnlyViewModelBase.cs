/*
 * Adds property-change notification to ReadOnlyObjectBase. OnPropertyChanged is muted between
 * BeginUpdate and EndUpdate, while SendPropertyChanged raises the event whatever that switch says.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace Atom.Mvp
{
    /// <summary>
    /// Class ReadOnlyViewModelBase
    /// </summary>
    [DataContract()]
    public abstract class ReadOnlyViewModelBase : ReadOnlyObjectBase, INotifyPropertyChanged, IViewModelBase
    {
        //Cannot serialize INotifyPropertyChanged and EditableObject interface with the DataContract Serializer
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #region variables
        protected bool _usePropertyChanged = true;
        #endregion

        #region constructor/destructor
        protected ReadOnlyViewModelBase()
        {
        }
        #endregion
        #region methods
        public void SendPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// The switch is a plain flag, not a counter. With nested Begin/End pairs, the first
        /// EndUpdate turns notifications back on.
        /// </summary>
        public void BeginUpdate()
        {
            _usePropertyChanged = false;
        }

        public void EndUpdate()
        {
            _usePropertyChanged = true;
        }

        /// <summary>
        /// CallerMemberName fills in the caller's name: a call with no argument from a Title setter
        /// raises "Title".
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (!_usePropertyChanged)
            {
                return;
            }

            // Copying to a local means a handler removed between the null check and the call
            // cannot turn the call into a call on null.
            var handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        #endregion
    }
}

/*
 * Event arguments that carry the item CrossThreadBindingList has just removed.
 */
namespace Atom.Mvp.Wpf
{
    #region using

    using System;

    #endregion using

    /// <summary>
    /// Item removed event
    /// </summary>
    public class ItemRemovedEventArgs : EventArgs
    {
        public ItemRemovedEventArgs(object item)
        {
            this.Item = item;
        }

        public object Item { get; set; }
    }   
}

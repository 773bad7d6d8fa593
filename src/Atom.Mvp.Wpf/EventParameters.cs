namespace Atom.Mvp.Wpf
{
    #region using

    using System;

    #endregion using

    /// <summary>Encapsulates the parameters that are sent whenever a value changes.</summary>
    public class EventParameters
    {
        /// <summary>Instantiates the parameters for a value change event.</summary>
        ///
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">The event args.</param>
        internal EventParameters(object sender, EventArgs e)
        {
            // The constructor is internal, so only this assembly creates instances. Both
            // properties stay settable by any caller afterwards.
            this.Sender = sender;
            this.EventArgs = e;
        }

        /// <summary>The object that raised this event.</summary>
        public object Sender { get; set; }

        /// <summary>the event args</summary>
        public EventArgs EventArgs { get; set; }
    }
}

using Atom.Mvp.Wpf;
using LorroRix.Client.StaticData;

namespace LorroRix.Client.ObjectData.Calculation
{
    /// <summary>
    /// A race parameter value together with the source it came from; both setters are private, so
    /// changes go through CopyValueFrom.
    /// </summary>
    public class RaceParametersValue<T> : ViewModelBase
    {
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="source"></param>
        public RaceParametersValue(T value, ParameterSource source)
        {
            this.Value = value;
            this.Source = source;
        }

        public T Value { get; private set; }

        public ParameterSource Source { get; private set; }

		/// <summary>
		/// Notify that value or source has been changed.
		/// </summary>
		public void NotifyPropertychanged()
        {
            base.SendPropertyChanged("Value");
            base.SendPropertyChanged("Source");
        }

        public void CopyValueFrom(RaceParametersValue<T> rp)
        {
            // The cast to object forces a reference check even if an equality operator is
            // overloaded; a null source leaves this instance unchanged and raises no event.
            if ((object)rp == null)
                return;

            this.Value = rp.Value;
            this.Source = rp.Source;

            this.NotifyPropertychanged();
        }

		/// <summary>
		/// Clone race parmeter value.
		/// </summary>
		/// <returns></returns>
		public RaceParametersValue<T> Clone()
        {
            // Value is copied as is, so a reference type T stays shared with the original.
            return new RaceParametersValue<T>(this.Value, this.Source);
        }
    }
}

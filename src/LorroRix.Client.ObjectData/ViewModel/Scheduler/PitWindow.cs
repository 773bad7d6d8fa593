/*
 * Pair of values, NbLap and Time, each with change notification, plus an in-place copy from
 * another instance.
 */
using Atom.Mvp.Wpf;

namespace LorroRix.Client.ObjectData.ViewModel.Scheduler
{
    public sealed class PitWindow : ViewModelBase
    {
        #region Fields

        private int _nbLap;

        private double _time;

        #endregion Fields

        #region Properties

        public int NbLap
        {
            get { return _nbLap; }
            set
            {
                if (_nbLap != value)
                {
                    _nbLap = value;
                    OnPropertyChanged(nameof(NbLap));
                }
            }
        }

        public double Time
        {
            get { return _time; }
            set
            {
                if (_time != value)
                {
                    _time = value;
                    OnPropertyChanged(nameof(Time));
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// A null source is ignored; otherwise each value goes through its setter, so only the
        /// values that differ raise notifications.
        /// </summary>
        public void CopyValueFrom(PitWindow pitw)
        {
            if (pitw == null)
                return;

            Time = pitw.Time;
            NbLap = pitw.NbLap;
        }

        #endregion Methods
    }
}

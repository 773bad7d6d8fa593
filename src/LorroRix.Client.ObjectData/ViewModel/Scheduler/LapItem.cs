/*
 * Lap cell of the scheduler: lap numbers, a lap-time string, improvement flags and an alternating
 * cell colour, layered on SchedulerItemBase. ApplyVisibleOptions drives its visibility from the
 * laptime option and each of its two number labels from its own option. ApplyColors picks normal
 * or pit colours from IsExtrapolated and alternates the cell colour by lap parity. CopyValueFrom
 * refreshes it in place from another LapItem.
 */
using System.Threading;

namespace LorroRix.Client.ObjectData.ViewModel.Scheduler
{
    public sealed class LapItem : SchedulerItemBase
    {
        #region Fields

        /// <summary>
        /// The parity of this value, not of RelativeLapNumber, selects the alternating cell colour
        /// in ApplyColors.
        /// </summary>
        private int _absoluteLapNumber;

        private int _relativeLapNumber;

        private string _lapTime;

        private bool _isAbsoluteLapNumberVisible;

        private bool _isRelativeLapNumberVisible;

        /// <summary>
        /// Background that alternates between the two cell colours, or between the two pit cell
        /// colours, from one lap to the next.
        /// </summary>
        private string _alternateColor;

        private bool _isImprovedCarLaptime;

        private bool _isImprovedOverallLapTime;

        #endregion Fields

        #region Constructors

        public LapItem(SynchronizationContext synchronizationContext) : base(synchronizationContext)
        {
        }

        #endregion Constructors

        #region Properties

        public int AbsoluteLapNumber
        {
            get { return _absoluteLapNumber; }
            set
            {
                if (_absoluteLapNumber != value)
                {
                    _absoluteLapNumber = value;
                    OnPropertyChanged(nameof(AbsoluteLapNumber));
                }
            }
        }

        public int RelativeLapNumber
        {
            get { return _relativeLapNumber; }
            set
            {
                if (_relativeLapNumber != value)
                {
                    _relativeLapNumber = value;
                    OnPropertyChanged(nameof(RelativeLapNumber));
                }
            }
        }

        /// <summary>
        /// Kept as a string; nothing in this class parses it or compares it other than by equality.
        /// </summary>
        public string LapTime
        {
            get { return _lapTime; }
            set
            {
                if (_lapTime != value)
                {
                    _lapTime = value;
                    OnPropertyChanged(nameof(LapTime));
                }

            }
        }

        public bool IsAbsoluteLapNumberVisible
        {
            get { return _isAbsoluteLapNumberVisible; }
            set
            {
                if (_isAbsoluteLapNumberVisible != value)
                {
                    _isAbsoluteLapNumberVisible = value;
                    OnPropertyChanged(nameof(IsAbsoluteLapNumberVisible));
                }
            }
        }

        public bool IsRelativeLapNumberVisible
        {
            get { return _isRelativeLapNumberVisible; }
            set
            {
                if (_isRelativeLapNumberVisible != value)
                {
                    _isRelativeLapNumberVisible = value;
                    OnPropertyChanged(nameof(IsRelativeLapNumberVisible));
                }
            }
        }

        public string AlternateColor
        {
            get { return _alternateColor; }
            set
            {
                if (_alternateColor != value)
                {
                    _alternateColor = value;
                    OnPropertyChanged(nameof(AlternateColor));
                }
            }
        }

        public bool IsImprovedCarLaptime
        {
            get { return _isImprovedCarLaptime; }
            set
            {
                if (_isImprovedCarLaptime != value)
                {
                    _isImprovedCarLaptime = value;
                    OnPropertyChanged(nameof(IsImprovedCarLaptime));
                }
            }
        }

        public bool IsImprovedOverallLapTime
        {
            get { return _isImprovedOverallLapTime; }
            set
            {
                if (_isImprovedOverallLapTime != value)
                {
                    _isImprovedOverallLapTime = value;
                    OnPropertyChanged(nameof(IsImprovedOverallLapTime));
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Like DriverItem, this repeats the child loop instead of calling the base; children are
        /// reached through their own overrides, so each item type decides which options it reads.
        /// </summary>
        public override void ApplyVisibleOptions(SchedulerOptions options)
        {
            if (options == null)
                return;

            // IsVisible follows the laptime option alone; the lap-number options only toggle their
            // own labels, so turning laptime off clears IsVisible even when a lap-number option is
            // on.
            IsVisible = options.IsLaptimeVisible;
            IsAbsoluteLapNumberVisible = options.IsAbsoluteLapNumberVisible;
            IsRelativeLapNumberVisible = options.IsRelativeLapNumberVisible;

            if (Children != null)
            {
                SchedulerItemBase item;
                for (int i = 0; i < Children.Count; i++)
                {
                    item = Children[i];
                    item.ApplyVisibleOptions(options);
                }
            }
        }

        public override void ApplyColors((string Lap, string LapFg, string PitLap, string PitLapFg, string Cell1, string Cell2,
            string PitCell1, string PitCell2) colors)
        {
            // The base call comes first because it sets Color and ForegroundColor to the lap
            // colours before cascading to the children; calling it last would wipe out the pit
            // colours chosen here.
            base.ApplyColors(colors);

            // The modulo keeps the sign, so a negative lap number gives -1 and counts as odd; lap
            // 0 counts as even.
            bool isEven = (_absoluteLapNumber % 2 == 0);

            // Laps that are not extrapolated get the same Lap and LapFg values the base call
            // already assigned, so only extrapolated laps actually change here.
            Color = IsExtrapolated ? colors.PitLap : colors.Lap;
            ForegroundColor = IsExtrapolated ? colors.PitLapFg : colors.LapFg;

            // Example: lap 8 not extrapolated gets Cell1 and lap 7 gets Cell2; lap 8 extrapolated
            // gets PitCell1 and lap 7 extrapolated gets PitCell2.
            AlternateColor = IsExtrapolated ? (isEven ? colors.PitCell1 : colors.PitCell2) : (isEven ? colors.Cell1 : colors.Cell2);
        }

        public override void CopyValueFrom(SchedulerItemBase itemBase)
        {
            // The base copy first syncs children and shared fields; the lap fields below are
            // copied only when the source is also a LapItem, and otherwise they keep their values.
            base.CopyValueFrom(itemBase);

            if (itemBase is not LapItem item)
                return;

            AbsoluteLapNumber = item.AbsoluteLapNumber;
            RelativeLapNumber = item.RelativeLapNumber;
            LapTime = item.LapTime;
            IsAbsoluteLapNumberVisible = item.IsAbsoluteLapNumberVisible;
            IsRelativeLapNumberVisible = item.IsRelativeLapNumberVisible;
            AlternateColor = item.AlternateColor;
            IsImprovedCarLaptime = item.IsImprovedCarLaptime;
            IsImprovedOverallLapTime = item.IsImprovedOverallLapTime;
        }

        #endregion Methods
    }
}

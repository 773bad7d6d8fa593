/*
 * Time-ranged marker with a caption, colours and a visibility flag, kept outside the
 * SchedulerItemBase tree: it has no children, car id or extrapolation state. Duration is EndTime
 * minus StartTime and is announced whenever either bound changes. InvalidateDisplayWidth turns
 * that duration into a width for the current time scale, and CopyValueFrom refreshes an existing
 * instance in place from another one.
 */
using Atom.Mvp.Wpf;

namespace LorroRix.Client.ObjectData.ViewModel.Scheduler
{
    public class FlagItem : ViewModelBase
    {
        #region Fields

        private long _id;

        private double _startTime;

        private double _endTime;

        private string _caption;

        private string _color;

        private string _foregroundColor;

        private bool _isVisible;

        private double _displayWidth;

        #endregion Fields

        #region Constructors

        public FlagItem() : base()
        {

        }

        #endregion Constructors

        #region Properties

        public long Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged(nameof(Id));
                }
            }
        }

        public double StartTime
        {
            get { return _startTime; }
            set
            {
                if (_startTime != value)
                {
                    _startTime = value;
                    OnPropertyChanged(nameof(StartTime));
                    // Duration has no setter of its own, so each change to a bound must also
                    // announce it.
                    OnPropertyChanged(nameof(Duration));
                }
            }
        }

        public double EndTime
        {
            get { return _endTime; }
            set
            {
                if (_endTime != value)
                {
                    _endTime = value;
                    OnPropertyChanged(nameof(EndTime));
                    OnPropertyChanged(nameof(Duration));
                }
            }
        }

        public double DisplayWidth
        {
            get { return _displayWidth; }
            // The setter stores the value without calling OnPropertyChanged; code that changes the
            // width announces DisplayWidth itself, as InvalidateDisplayWidth and CopyValueFrom do.
            protected set
            {
                if (_displayWidth != value)
                {
                    _displayWidth = value;
                }
            }
        }

        public double Duration
        {
            get { return EndTime - StartTime; }
        }

        public string Caption
        {
            get { return _caption; }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    OnPropertyChanged(nameof(Caption));
                }
            }
        }

        public string Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    OnPropertyChanged(nameof(Color));
                }
            }
        }

        public string ForegroundColor
        {
            get { return _foregroundColor; }
            set
            {
                if (_foregroundColor != value)
                {
                    _foregroundColor = value;
                    OnPropertyChanged(nameof(ForegroundColor));
                }
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The width is timeScaleWidth times the share of the scale span covered by Duration: a
        /// 60000 duration on a 300000 scale drawn 100 wide gives 100 * 60000 / 300000 = 20. A zero
        /// or negative scale or width leaves the item untouched, including the 0 that
        /// TimeScaleToMilliseconds returns for an unlisted scale.
        /// </summary>
        public virtual void InvalidateDisplayWidth(double timeScaletoMilliseconds, double timeScaleWidth)
        {
            if (timeScaletoMilliseconds <= 0 || timeScaleWidth <= 0)
                return;

            double size = timeScaleWidth * (Duration) / timeScaletoMilliseconds;
            // A negative size, which comes from EndTime being earlier than StartTime, is ignored
            // and the previous width is kept.
            if (_displayWidth != size && size >= 0)
            {
                _displayWidth = size;
                OnPropertyChanged(nameof(DisplayWidth));
            }
        }

        public virtual void CopyValueFrom(FlagItem item)
        {
            if (item == null)
                return;

            // Each value goes through its setter, so only values that actually differ raise change
            // notifications; StartTime and EndTime also re-announce Duration.
            Id = item.Id;
            Caption = item.Caption;
            Color = item.Color;
            ForegroundColor = item.ForegroundColor;
            StartTime = item.StartTime;
            EndTime = item.EndTime;
            IsVisible = item.IsVisible;

            // DisplayWidth's setter does not announce changes, so the notification is raised here,
            // and only when the two widths differ.
            if (_displayWidth != item._displayWidth)
            {
                DisplayWidth = item.DisplayWidth;
                OnPropertyChanged(nameof(DisplayWidth));
            }
        }
        #endregion Methods
    }
}

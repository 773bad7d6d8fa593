/*
 * Base node of the scheduler's item tree: each item holds a time span, display text and colours,
 * and a list of child items that every cascading method walks recursively. Width recalculation,
 * visibility options, colours, dispatcher assignment and update batching all start at one item and
 * recurse through Children, so calling them on a root covers the whole tree. CopyValueFrom merges
 * another tree into this one position by position, reusing existing children of the same type so
 * that bound views keep their objects where possible.
 */
using Atom.Core;
using Atom.Mvp.Wpf;
using System.Threading;
using System.Windows.Threading;

namespace LorroRix.Client.ObjectData.ViewModel.Scheduler
{
    public class SchedulerItemBase : ViewModelBase
    {
        #region Fields

        private long _id;

        private long _carId;

        private double _startTime;

        private double _endTime;

        private string _caption;

        private string _description;

        private string _color;

        private string _foregroundColor;


        /// <summary>
        /// LapItem.ApplyColors reads this to choose the pit colour set instead of the lap colour
        /// set.
        /// </summary>
        private bool _isExtrapolated;        

        private bool _isVisible;

        /// <summary>
        /// Created in the constructor with the given synchronization context, so it starts
        /// non-null; the public setter can still replace it.
        /// </summary>
        private CrossThreadBindingList<SchedulerItemBase> _children;

        private double _displayWidth;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The context is passed only to the child list; this item's own SyncContext can be set
        /// through SetDispatcherCascade.
        /// </summary>
        public SchedulerItemBase(SynchronizationContext synchronizationContext)
        {
            _children = new(false, synchronizationContext);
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

        public long CarId
        {
            get { return _carId; }
            set
            {
                if (_carId != value)
                {
                    _carId = value;
                    OnPropertyChanged(nameof(CarId));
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
            // Stores the value without notifying; InvalidateDisplayWidth and CopyValueFrom raise
            // the DisplayWidth notification themselves.
            protected set
            {
                if (_displayWidth != value)
                {
                    _displayWidth = value;
                }
            }
        }

        /// <summary>
        /// Derived from the two bounds with no storage of its own; it is negative when EndTime
        /// precedes StartTime.
        /// </summary>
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

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged(nameof(Description));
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

        public bool IsExtrapolated
        {
            get { return _isExtrapolated; }
            set
            {
                if (_isExtrapolated != value)
                {
                    _isExtrapolated = value;
                    OnPropertyChanged(nameof(IsExtrapolated));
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

        public CrossThreadBindingList<SchedulerItemBase> Children
        {
            get { return _children; }
            set
            {
                if (_children != value)
                {
                    _children = value;
                    OnPropertyChanged(nameof(Children));
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Children are resized before this item, each using its own Duration. This item's width is
        /// timeScaleWidth * Duration / timeScaletoMilliseconds, for example 100 * 900000 / 3600000
        /// = 25 for a quarter-hour span on an hour scale.
        /// </summary>
        public virtual void InvalidateDisplayWidth(double timeScaletoMilliseconds, double timeScaleWidth)
        {

            // A non-positive scale or width skips this item and its whole subtree.
            if (timeScaletoMilliseconds <= 0 || timeScaleWidth <= 0)
                return;

            if (_children != null)
            {
                foreach (var item in _children)
                {
                    if (item is null)
                        continue;

                    item.InvalidateDisplayWidth(timeScaletoMilliseconds, timeScaleWidth);
                }
            }

            double size = timeScaleWidth * (Duration) / timeScaletoMilliseconds;
            // Negative sizes, from EndTime before StartTime, are ignored and the previous width is
            // kept.
            if (_displayWidth != size && size >= 0)
            {
                _displayWidth = size;
                OnPropertyChanged(nameof(DisplayWidth));
            }

        }

        /// <summary>
        /// Sets no flags itself and only forwards the options, so a subclass that does not override
        /// this keeps its own state while its children are still updated.
        /// </summary>
        public virtual void ApplyVisibleOptions(SchedulerOptions options)
        {
            if (options == null)
                return;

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

        public virtual void CopyValueFrom(SchedulerItemBase itemBase)
        {
            if (itemBase == null)
                return;

            // An empty source list clears this item's children.
            if (itemBase.Children.IsNullOrEmpty() == true)
                Children?.Clear();
            else
            {
                SchedulerItemBase currentItem, updateItem;
                for (int i = 0; i < itemBase.Children.Count; i++)
                {
                    // Source children beyond the length of this list are appended as the source's
                    // own objects, not as copies.
                    updateItem = itemBase.Children[i];

                    //Children Copy
                    if (Children.Count > i)
                    {
                        // Index i exists in both lists, so this slot is either updated in place or
                        // replaced.
                        currentItem = Children[i];

                        // When the types differ, the source's own child object is placed into this
                        // list, so both trees then share that instance; children of the same type
                        // are updated in place recursively instead.
                        if (updateItem.GetType() != currentItem.GetType())
                        {
                            Children.RemoveAt(i);
                            Children.Insert(i, updateItem);
                        }
                        else
                            currentItem.CopyValueFrom(updateItem);

                    }
                    else
                        Children.Add(updateItem);
                }

                //Check if there are too many children
                int differenceCount = Children.Count - itemBase.Children.Count;
                // Extra trailing children are removed from the end. Example: 5 current children
                // and 3 in the source give differenceCount 2, which removes index 4 and then index
                // 3.
                if (differenceCount > 0)
                {
                    int removeItemIndex = Children.Count - 1;

                    while (differenceCount > 0)
                    {
                        Children.RemoveAt(removeItemIndex);
                        differenceCount--;
                        removeItemIndex--;
                    }
                }
            }

            // Scalar fields go through their setters, so only changed values raise notifications;
            // StartTime and EndTime also re-announce Duration.
            Id = itemBase.Id;
            CarId = itemBase.CarId;
            Caption = itemBase.Caption;
            Description = itemBase.Description;
            Color = itemBase.Color;
            ForegroundColor = itemBase.ForegroundColor;
            StartTime = itemBase.StartTime;
            EndTime = itemBase.EndTime;
            IsExtrapolated = itemBase.IsExtrapolated;
            IsVisible= itemBase.IsVisible;

            // DisplayWidth's setter does not notify, so the notification is raised here when the
            // width actually changes.
            if (_displayWidth != itemBase._displayWidth)
            {
                DisplayWidth = itemBase.DisplayWidth;
                OnPropertyChanged(nameof(DisplayWidth));
            }

        }

        /// <summary>
        /// Gives this item and every descendant the lap colours; overrides such as LapItem's call
        /// this first and then adjust their own colours.
        /// </summary>
        public virtual void ApplyColors((string Lap, string LapFg, string PitLap, string PitLapFg, string Cell1, string Cell2,
            string PitCell1, string PitCell2) colors)
        {
            Color = colors.Lap;
            ForegroundColor = colors.LapFg;

            if (Children.IsNullOrEmpty() == false)
            {
                foreach (var child in Children)
                {
                    child.ApplyColors(colors);
                }
            }

        }

        /// <summary>
        /// Assigns the dispatcher to this item, then recurses so that every descendant gets the
        /// same one.
        /// </summary>
        public virtual void SetDispatcherCascade(Dispatcher syncCtx)
        {
            SyncContext = syncCtx;

            if (Children.IsNullOrEmpty() == false)
            {
                foreach (var child in Children)
                {
                    child.SetDispatcherCascade(syncCtx);
                }
            }
        }

        /// <summary>
        /// The order is the item, then its child list, then each child's subtree, working top-down.
        /// </summary>
        public virtual void BeginUpdateCascade()
        {
            BeginUpdate();
            Children?.BeginUpdate();

            if (Children.IsNullOrEmpty() == false)
            {
                foreach (var child in Children)
                {
                    child.BeginUpdateCascade();
                }
            }
        }

        /// <summary>
        /// Mirrors BeginUpdateCascade over the same tree and in the same order.
        /// </summary>
        public virtual void EndUpdateCascade()
        {
            EndUpdate();
            Children?.EndUpdate();

            if (Children.IsNullOrEmpty() == false)
            {
                foreach (var child in Children)
                {
                    child.EndUpdateCascade();
                }
            }
        }
        #endregion Methods
    }
}

/*
 * Scheduler row item that carries a colour string and a tyres flag on top of the shared fields of
 * SchedulerItemBase. ApplyVisibleOptions sets its visibility flags from SchedulerOptions and
 * passes the same options down to every child. CopyValueFrom lets an existing DriverItem take on
 * the values of a freshly built one without being replaced.
 */
using System.Threading;

namespace LorroRix.Client.ObjectData.ViewModel.Scheduler
{
    public sealed class DriverItem : SchedulerItemBase
    {
        #region Fields

        private string _driverColor;

        private bool _isTyresVisible;

        #endregion Fields

        #region Constructors

        public DriverItem(SynchronizationContext synchronizationContext) : base(synchronizationContext)
        {
        }

        #endregion Constructors

        #region Properties

        public string DriverColor
        {
            get { return _driverColor; }
            set
            {
                if (_driverColor != value)
                {
                    _driverColor = value;
                    OnPropertyChanged(nameof(DriverColor));
                }
            }
        }

        public bool IsTyresVisible
        {
            get { return _isTyresVisible; }
            set
            {
                if (_isTyresVisible != value)
                {
                    _isTyresVisible = value;
                    OnPropertyChanged(nameof(IsTyresVisible));
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Overrides without calling the base, so the child loop below repeats what the base
        /// version does; adding a base call here would visit each child twice.
        /// </summary>
        public override void ApplyVisibleOptions(SchedulerOptions options)
        {
            if (options == null)
                return;

            IsVisible = options.IsDriverVisible;
            IsTyresVisible = options.IsTyresVisible;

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

        public override void CopyValueFrom(SchedulerItemBase itemBase)
        {
            // The base copy runs first, so children and the common fields are synced even when the
            // source is another item type; in that case the two fields below keep their current
            // values.
            base.CopyValueFrom(itemBase);

            if (itemBase is not DriverItem item)
                return;

            DriverColor = item.DriverColor;
            IsTyresVisible = item.IsTyresVisible;
        }

        #endregion Methods
    }
}

/*
 * Plain set of on/off switches that decide which rows the scheduler shows, annotated for a
 * property editor with display names, categories and order. CreateDefault builds the starting set,
 * and Copy transfers every settable switch from another instance. The item classes'
 * ApplyVisibleOptions methods read a few of the switches, and GetExtimatedHeight adds a fixed row
 * height for each enabled row to estimate the total height.
 */
using Atom.Core;
using Atom.Core.Editors;
using System.ComponentModel;

namespace LorroRix.Client.ObjectData.ViewModel.Scheduler
{
    public sealed class SchedulerOptions : Cloneable
    {
        #region Properties

        /// <summary>
        /// DriverItem.ApplyVisibleOptions reads this for the driver row's IsVisible, and it counts
        /// as one row in the height estimate.
        /// </summary>
        [DisplayName(displayName: "Show driver name")]
        [Category(category: "Drivers")]
        [Description("Displays driver name.")]
        [PropertyOrder(1)]
        [Browsable(browsable: true)]
        public bool IsDriverVisible
        {
            get;
            set;
        }

        /// <summary>
        /// Browsable(false) hides this switch from property grids that honour the attribute, yet
        /// DriverItem.ApplyVisibleOptions still reads it; it is not counted in GetExtimatedHeight.
        /// </summary>
        [DisplayName(displayName: "Show tyres")]
        [Category(category: "Tyres")]
        [Description("Displays tyres information.")]
        [PropertyOrder(2)]
        [Browsable(browsable: false)]
        public bool IsTyresVisible
        {
            get;
            set;
        }


        /// <summary>
        /// Counted in the height estimate even though IsTyresVisible is not.
        /// </summary>
        [DisplayName(displayName: "Show tyre type")]
        [Category(category: "Tyres")]
        [Description("Displays the tyre type.")]
        [PropertyOrder(2)]
        [Browsable(browsable: false)]
        public bool IsTyreTypeVisible { get; set; }

        [DisplayName(displayName: "Show tyre degradation")]
        [Category(category: "Tyres")]
        [Description("Displays the tyre degradation information.")]
        [PropertyOrder(2)]
        [Browsable(browsable: false)]
        public bool IsDegradationInfosVisible { get; set; }

        /// <summary>
        /// Hidden from the editor yet on in CreateDefault, and it adds a row of its own to the
        /// estimate.
        /// </summary>
        [DisplayName(displayName: "Show stints")]
        [Category(category: "Stints")]
        [Description("Displays stints information.")]
        [PropertyOrder(3)]
        [Browsable(browsable: false)]
        public bool IsStintsVisible { get; set; }

        /// <summary>
        /// The stint detail switches each count as a separate row in the estimate, independent of
        /// IsStintsVisible.
        /// </summary>
        [DisplayName(displayName: "Show stint number")]
        [Description("Displays the stint number.")]
        [Category(category: "Stints")]
        [PropertyOrder(3)]
        [Browsable(browsable: true)]
        public bool IsStintNumberVisible { get; set; }

        [DisplayName(displayName: "Show avg laptime")]
        [Description("Displays the average laptime.")]
        [Category(category: "Stints")]
        [PropertyOrder(3)]
        [Browsable(browsable: true)]
        public bool IsAvgLaptimeVisible { get; set; }

        [DisplayName(displayName: "Show lap count")]
        [Description("Displays the lap count.")]
        [Category(category: "Stints")]
        [PropertyOrder(3)]
        [Browsable(browsable: true)]
        public bool IsLapCountVisible { get; set; }

        [DisplayName(displayName: "Show pit stop duration")]
        [Description("Displays the pit stop duration.")]
        [Category(category: "Stints")]
        [PropertyOrder(3)]
        [Browsable(browsable: true)]
        public bool IsPitStopDurationVisible { get; set; }

        [DisplayName(displayName: "Show IN track time")]
        [Description("Displays the IN track time.")]
        [Category(category: "Stints")]
        [PropertyOrder(3)]
        [Browsable(browsable: true)]
        public bool IsTrackTimeInVisible { get; set; }

        [DisplayName(displayName: "Show OUT track time")]
        [Description("Displays the OUT track time.")]
        [Category(category: "Stints")]
        [PropertyOrder(3)]
        [Browsable(browsable: true)]
        public bool IsTrackTimeOutVisible { get; set; }

        [DisplayName(displayName: "Show stint duration")]
        [Description("Displays the stint duration.")]
        [Category(category: "Stints")]
        [PropertyOrder(3)]
        [Browsable(browsable: true)]
        public bool IsStintDurationVisible { get; set; }

        /// <summary>
        /// Read-only and derived: true when any of the three lap switches is on, so it is neither
        /// set by CreateDefault nor copied by Copy.
        /// </summary>
        [DisplayName(displayName: "Show laps")]
        [Category(category: "Laps")]
        [Description("Displays laps information.")]
        [PropertyOrder(4)]
        [Browsable(browsable: false)]
        public bool IsLapsVisible
        {
            get
            {
                return IsLaptimeVisible || IsAbsoluteLapNumberVisible || IsRelativeLapNumberVisible;
            }
        }

        /// <summary>
        /// LapItem.ApplyVisibleOptions ties each LapItem's IsVisible to this switch alone, and this
        /// is the one row counted as 18 instead of 14.
        /// </summary>
        [DisplayName(displayName: "Show laptime")]
        [Category(category: "Laps")]
        [Description("Displays the laptime.")]
        [PropertyOrder(4)]
        [Browsable(browsable: true)]
        public bool IsLaptimeVisible { get; set; }

        /// <summary>
        /// Drives LapItem.IsAbsoluteLapNumberVisible and, like the relative number, adds a row
        /// without the extra 4 that the laptime row gets.
        /// </summary>
        [DisplayName(displayName: "Show absolute lap number")]
        [Category(category: "Laps")]
        [Description("Displays the absolute lap number.")]
        [PropertyOrder(4)]
        [Browsable(browsable: true)]
        public bool IsAbsoluteLapNumberVisible { get; set; }

        [DisplayName(displayName: "Show relative lap number")]
        [Category(category: "Laps")]
        [Description("Displays the relative lap number.")]
        [PropertyOrder(4)]
        [Browsable(browsable: true)]
        public bool IsRelativeLapNumberVisible { get; set; }



        /// <summary>
        /// Gates the two slack-time rows: GetExtimatedHeight counts either of them only when this
        /// switch is also on.
        /// </summary>
        [DisplayName(displayName: "Show pit window")]
        [Category(category: "Pits")]
        [Description("Displays the pit window information.")]
        [PropertyOrder(5)]
        [Browsable(browsable: false)]
        public bool IsPitWindowVisible { get; set; }

        /// <summary>
        /// Hidden from the editor and off by default, like the other pit-window switches, so the
        /// pit-window rows appear in the estimate only if code turns them on.
        /// </summary>
        [DisplayName(displayName: "Show slack time in laps")]
        [Category(category: "Pits")]
        [Description("Displays the slack time in number of laps.")]
        [PropertyOrder(6)]
        [Browsable(browsable: false)]
        public bool IsPitWindowLapCountVisible { get; set; }

        [DisplayName(displayName: "Show slack time")]
        [Category(category: "Pits")]
        [Description("Displays slack time.")]
        [PropertyOrder(7)]
        [Browsable(browsable: false)]
        public bool IsPitWindowTimeVisible { get; set; }



        /// <summary>
        /// Visible in the editor and on by default, but it adds nothing to GetExtimatedHeight.
        /// </summary>
        [DisplayName(displayName: "Show summary")]
        [Category(category: "Car")]
        [PropertyOrder(8)]
        [Description("Displays the car summary information.")]
        [Browsable(browsable: true)]
        public bool IsSummaryVisible { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Nine switches start on; the tyre, average laptime, lap and pit-window switches start
        /// off. The default set estimates to 8 rows of 14, or 112, because the summary is not part
        /// of the estimate.
        /// </summary>
        public static SchedulerOptions CreateDefault()
        {
            return new SchedulerOptions()
            {
                IsDriverVisible = true,
                IsPitStopDurationVisible = true,
                IsLapCountVisible = true,
                IsTrackTimeOutVisible = true,
                IsTrackTimeInVisible = true,
                IsSummaryVisible = true,
                IsStintsVisible = true,
                IsStintNumberVisible = true,
                IsStintDurationVisible = true,
            };
        }

        /// <summary>
        /// Copies all nineteen settable switches from the source; a null source leaves this
        /// instance unchanged. Any new switch has to be added here as well, or it will not survive
        /// the copy.
        /// </summary>
        public void Copy(SchedulerOptions currentOptions)
        {
            if (currentOptions == null)
                return;

            IsDriverVisible = currentOptions.IsDriverVisible;

            IsTyresVisible = currentOptions.IsTyresVisible;
            IsTyreTypeVisible = currentOptions.IsTyreTypeVisible;
            IsDegradationInfosVisible = currentOptions.IsDegradationInfosVisible;

            IsStintsVisible = currentOptions.IsStintsVisible;
            IsStintNumberVisible = currentOptions.IsStintNumberVisible;
            IsAvgLaptimeVisible = currentOptions.IsAvgLaptimeVisible;
            IsLapCountVisible = currentOptions.IsLapCountVisible;
            IsPitStopDurationVisible = currentOptions.IsPitStopDurationVisible;
            IsStintDurationVisible = currentOptions.IsStintDurationVisible;

            IsLaptimeVisible = currentOptions.IsLaptimeVisible;
            IsAbsoluteLapNumberVisible = currentOptions.IsAbsoluteLapNumberVisible;
            IsRelativeLapNumberVisible = currentOptions.IsRelativeLapNumberVisible;

            IsPitWindowVisible = currentOptions.IsPitWindowVisible;
            IsPitWindowLapCountVisible = currentOptions.IsPitWindowLapCountVisible;
            IsPitWindowTimeVisible = currentOptions.IsPitWindowTimeVisible;

            IsSummaryVisible = currentOptions.IsSummaryVisible;
            IsTrackTimeInVisible = currentOptions.IsTrackTimeInVisible;
            IsTrackTimeOutVisible = currentOptions.IsTrackTimeOutVisible;
        }

        /// <summary>
        /// Sums a fixed row height for each enabled row, and the laptime row gets 4 extra. Example:
        /// driver and laptime on with everything else off gives 14 + 18 = 32.
        /// </summary>
        public double GetExtimatedHeight()
        {
            double height = 0;
            // Every row uses this one constant, so changing it shifts each counted row by the same
            // amount.
            const double row = 14;


            height += IsDriverVisible ? row : 0;

            // IsTyresVisible itself is not counted; only the two tyre detail rows are.
            height += IsTyreTypeVisible ? row : 0;
            height += IsDegradationInfosVisible ? row : 0;

            height += IsStintsVisible ? row : 0;
            height += IsStintNumberVisible ? row : 0;
            height += IsAvgLaptimeVisible ? row : 0;
            height += IsLapCountVisible ? row : 0;
            height += IsPitStopDurationVisible ? row : 0;
            height += IsTrackTimeInVisible ? row : 0;
            height += IsTrackTimeOutVisible ? row : 0;
            height += IsStintDurationVisible ? row : 0;

            height += IsLaptimeVisible ? row + 4 : 0;
            height += IsAbsoluteLapNumberVisible ? row : 0;
            height += IsRelativeLapNumberVisible ? row : 0;

            // Both rows need IsPitWindowVisible as well as their own switch; with the pit window
            // off they add nothing.
            height += IsPitWindowVisible && IsPitWindowLapCountVisible ? row : 0;
            height += IsPitWindowVisible && IsPitWindowTimeVisible? row : 0;

            return height;
        }
        #endregion Methods
    }
}

/*
 * Hosts a race scheduler made of car, lap and tyre list editors, a time header and a timeline, and
 * keeps their scroll positions in step. The editors expose their inner ScrollViewers only once
 * loaded, so each Loaded handler looks up its viewer once and attaches a ScrollChanged handler.
 * The car viewer is the master: it drives the time header horizontally and the lap and tyre
 * viewers vertically. Changing the time scale, scale width or duration makes every car's scheduler
 * items and every flag item recompute their display width. Completed car drag-drops are passed on
 * through the reorder event.
 */
using Atom.Mvp.Wpf;
using LorroRix.Client.ObjectData.ViewModel.Scheduler;
using LorroRix.Client.StaticData;
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid.DragDrop;
using System.Windows.Threading;
using System.Linq;
using DevExpress.Xpf.Editors;
using Atom.Mvp.Wpf.Controls;
using System.Windows.Controls.Primitives;
using Atom.Core;
using n = Obfuscar;

namespace LorroRix.Client.View.Controls.Scheduler
{
    public partial class SchedulerControl : UserControl
    {
        /// <summary>
        /// Inner ScrollViewers of the lap, tyre and car editors. Each stays null until its editor's
        /// Loaded handler finds it, so the scroll handlers check for null before using one.
        /// </summary>
        private ScrollViewer lapScrollViewer; // laps
        private ScrollViewer tyreScrollViewer; // tyres
        private ScrollViewer carScrollViewer; // cars

        /// <summary>
        /// While true, all three scroll handlers return at once without moving any other viewer.
        /// </summary>
        private volatile bool isScrollSyncSuspended;

        #region Properties

        /// <summary>
        /// Time scale, time scale width and duration share one change callback, so changing any of
        /// them triggers a display width recalculation. Their defaults are TimeScale.Minutes1, 150
        /// and 3600.
        /// </summary>
        public static readonly DependencyProperty TimeScaleProperty = DependencyProperty.Register(n.hc(-748090748), typeof(TimeScale), typeof(SchedulerControl), new PropertyMetadata(TimeScale.Minutes1, OnTimeScalePropertyChanged));
        public static readonly DependencyProperty TimeScaleWidthProperty = DependencyProperty.Register(n.hc(-748090636), typeof(int), typeof(SchedulerControl), new PropertyMetadata(150, OnTimeScalePropertyChanged));
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register(n.hc(-748090663), typeof(int), typeof(SchedulerControl), new PropertyMetadata(3600, OnTimeScalePropertyChanged));
        /// <summary>
        /// Both item lists default to null, and the change callback treats a null or empty list as
        /// nothing to recalculate.
        /// </summary>
        public static readonly DependencyProperty CarItemsProperty = DependencyProperty.Register(n.hc(-748090680), typeof(CrossThreadBindingList<CarItem>), typeof(SchedulerControl), new PropertyMetadata(null));
        public static readonly DependencyProperty RaceTimePositionProperty = DependencyProperty.Register(n.hc(-748090681), typeof(int), typeof(SchedulerControl), new PropertyMetadata(0));
        public static readonly DependencyProperty DisplayCurrentRacetimeCursorProperty = DependencyProperty.Register(n.hc(-748090834), typeof(bool), typeof(SchedulerControl), new PropertyMetadata(true));
        public static readonly DependencyProperty FlagItemsProperty = DependencyProperty.Register(n.hc(-748090879), typeof(CrossThreadBindingList<FlagItem>), typeof(SchedulerControl), new PropertyMetadata(null));
        public static readonly DependencyProperty CanReorderCarProperty = DependencyProperty.Register(n.hc(-748090767), typeof(bool), typeof(SchedulerControl), new PropertyMetadata(false));

        /// <summary>
        /// Raised with the original sender and drop arguments once a car drag-drop completes.
        /// </summary>
        public event EventHandler CarListReoredered;

        public int Duration
        {
            get { return (int)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public TimeScale TimeScale
        {
            get { return (TimeScale)GetValue(TimeScaleProperty); }
            set { SetValue(TimeScaleProperty, value); }
        }

        public int TimeScaleWidth
        {
            get { return (int)GetValue(TimeScaleWidthProperty); }
            set { SetValue(TimeScaleWidthProperty, value); }
        }

        public int RaceTimePosition
        {
            get { return (int)GetValue(RaceTimePositionProperty); }
            set { SetValue(RaceTimePositionProperty, value); }
        }

        public bool DisplayCurrentRacetimeCursor
        {
            get { return (bool)GetValue(DisplayCurrentRacetimeCursorProperty); }
            set { SetValue(DisplayCurrentRacetimeCursorProperty, value); }
        }

        public CrossThreadBindingList<CarItem> CarItems
        {
            get { return (CrossThreadBindingList<CarItem>)GetValue(CarItemsProperty); }
            set { SetValue(CarItemsProperty, value); }
        }

        public CrossThreadBindingList<FlagItem> FlagItems
        {
            get { return (CrossThreadBindingList<FlagItem>)GetValue(FlagItemsProperty); }
            set { SetValue(FlagItemsProperty, value); }
        }

        public bool CanReorderCar
        {
            get { return (bool)GetValue(CanReorderCarProperty); }
            set { SetValue(CanReorderCarProperty, value); }
        }

        #endregion Properties

        public SchedulerControl()
        {
            InitializeComponent();

            // Points the timeline and time cursor at the control itself, so bindings inside them
            // resolve against this control's dependency properties.
            tlcRaceTimeline.DataContext = this;

            icTimeCursor.DataContext = this;


            // scrolling doesn't work before control has been loaded :(
            lbeCarRaceNumber.Loaded += OnCarRaceNumberEditLoaded;
            lbeLap.Loaded += OnLapEditLoaded;
            lbeTyre.Loaded += OnTyreEditLoaded;
        }

        #region API

        public void MemorizeVerticalScroll()
        {
        }

        public void RestoreVerticalScroll()
        {
        }


        #endregion API


        #region Callbacks

        /// <summary>
        /// Does nothing until the control is initialized, so values set before then cause no
        /// recalculation. The car and flag lists are walked as ToArray snapshots rather than live,
        /// and null entries inside a car's SchedulerItems are skipped.
        /// </summary>
        private static void OnTimeScalePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var item = (SchedulerControl)d;
                if (item.IsInitialized)
                {
                    //Recalc all the DisplayWidth to get correct ToolTips in all the items (TimeScale and TimeScaleWidth are coupled)
                    var pxPerMillisecond = SchedulerHelpers.TimeScaleToMilliseconds(item.TimeScale);
                    var timeScaleWidth = item.TimeScaleWidth;
                    if (!item.CarItems.IsNullOrEmpty())
                        foreach (var carItem in item.CarItems.ToArray())
                        {
                            if (!carItem.SchedulerItems.IsNullOrEmpty())
                                foreach (var itemBase in carItem.SchedulerItems)
                                {
                                    itemBase?.InvalidateDisplayWidth(pxPerMillisecond, timeScaleWidth);
                                }
                        }

                    if (!item.FlagItems.IsNullOrEmpty())
                        foreach (var flagItem in item.FlagItems.ToArray())
                        {
                            flagItem.InvalidateDisplayWidth(pxPerMillisecond, timeScaleWidth);
                        }
                }
            }
            catch (Exception) { }
        }

        #endregion Callbacks

        #region Events


        /// <summary>
        /// Looks up the viewer only while the field is null. A repeated Loaded event therefore does
        /// not attach the handler twice, and a failed lookup is retried on the next Loaded.
        /// </summary>
        private void OnCarRaceNumberEditLoaded(object sender, RoutedEventArgs e)
        {
            if (carScrollViewer == null)
            {
                carScrollViewer = VisualHelper.FindVisualChild<ScrollViewer>(lbeCarRaceNumber);
                if (carScrollViewer != null)
                {
                    carScrollViewer.ScrollChanged += OnMasterScrollChanged;
                    // set focus to the car editor since it contains the master scrollviewer
                    lbeCarRaceNumber.Focus();
                }
            }
        }

        /// <summary>
        /// Follows the same once-only lookup as the car editor, but attaches the lap handler.
        /// </summary>
        private void OnLapEditLoaded(object sender, RoutedEventArgs e)
        {
            if (lapScrollViewer == null)
            {
                lapScrollViewer = VisualHelper.FindVisualChild<ScrollViewer>(lbeLap);
                if (lapScrollViewer != null)
                    lapScrollViewer.ScrollChanged += OnLapScrollChanged;
            }
        }

        private void OnTyreEditLoaded(object sender, RoutedEventArgs e)
        {
            if (tyreScrollViewer == null)
            {
                tyreScrollViewer = VisualHelper.FindVisualChild<ScrollViewer>(lbeTyre);
                if (tyreScrollViewer != null)
                    tyreScrollViewer.ScrollChanged += OnTyreScrollChanged;
            }
        }

        /// <summary>
        /// Ignores events that moved nothing. Scrolls from the car viewer move the time header when
        /// there is a horizontal change, so an event carrying both kinds of change only moves the
        /// header; otherwise they move the lap and tyre viewers vertically. Any other sender moves
        /// the car viewer. Each target is scrolled only when its offset differs, which ends the
        /// echo: a programmatic scroll raises ScrollChanged on the target, and that handler then
        /// finds the offsets already aligned.
        /// </summary>
        private void OnMasterScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (isScrollSyncSuspended || (e.VerticalChange == 0 && e.HorizontalChange == 0))
                return;

            if (sender == carScrollViewer)
            {
                if (e.HorizontalChange != 0)
                {
                    if (tbkTimeValuesList.HorizontalOffset != e.HorizontalOffset)
                        tbkTimeValuesList.ScrollToHorizontalOffset(e.HorizontalOffset);
                }
                else
                {
                    if (lapScrollViewer != null && lapScrollViewer.VerticalOffset != e.VerticalOffset)
                        lapScrollViewer?.ScrollToVerticalOffset(e.VerticalOffset);

                    if (tyreScrollViewer != null && tyreScrollViewer.VerticalOffset != e.VerticalOffset)
                        tyreScrollViewer?.ScrollToVerticalOffset(e.VerticalOffset);
                }
            }
            else
            {
                if (carScrollViewer != null && carScrollViewer.VerticalOffset != e.VerticalOffset)
                    carScrollViewer?.ScrollToVerticalOffset(e.VerticalOffset);
            }
        }

        /// <summary>
        /// For the tyre viewer's own events, this reuses the lap handler to move the lap viewer and
        /// the master handler to move the car viewer. For any other sender, such as the lap viewer
        /// forwarded from OnLapScrollChanged, it only moves the tyre viewer.
        /// </summary>
        private void OnTyreScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (isScrollSyncSuspended || (e.VerticalChange == 0 && e.HorizontalChange == 0))
                return;

            if (sender == tyreScrollViewer)
            {
                OnLapScrollChanged(sender, e);
                OnMasterScrollChanged(sender, e);
            }
            else
            {
                if (tyreScrollViewer != null && tyreScrollViewer.VerticalOffset != e.VerticalOffset)
                    tyreScrollViewer?.ScrollToVerticalOffset(e.VerticalOffset);
            }
        }

        /// <summary>
        /// Mirrors the tyre handler. Example: the lap viewer scrolls to offset 40. This call moves
        /// the tyre viewer to 40 through OnTyreScrollChanged and the car viewer to 40 through the
        /// master handler. The ScrollChanged events those moves raise find the offsets already at
        /// 40 and move nothing further.
        /// </summary>
        private void OnLapScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (isScrollSyncSuspended || (e.VerticalChange == 0 && e.HorizontalChange == 0))
                return;

            if (sender == lapScrollViewer)
            {
                OnTyreScrollChanged(sender, e);
                OnMasterScrollChanged(sender, e);
            }
            else
            {
                if (lapScrollViewer != null && lapScrollViewer.VerticalOffset != e.VerticalOffset)
                    lapScrollViewer?.ScrollToVerticalOffset(e.VerticalOffset);
            }
        }


        private void OnCarDragDropCompleted(object sender, ListBoxDroppedEventArgs e) => CarListReoredered?.Invoke(sender, e);


        #endregion Events
    }
}

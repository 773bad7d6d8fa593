/*
 * Shows a race clock gauge in a WPF user control, with a flyout editor for the clock time. Two
 * boolean dependency properties resize the clock grid and show or hide the button that opens the
 * flyout. Clicking that button copies the view model's formatted time into the editor and opens
 * the flyout at the gauge. Enter or Save closes it only while the editor has no validation error.
 * On Enter, the tunnelling preview handler pushes the edited value to its binding source before
 * the bubbling KeyUp handler decides whether to close.
 */
using DevExpress.Xpf.Gauges;
using LorroRix.Client.ObjectData.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace LorroRix.Client.View.Controls
{
    /// <summary>
    /// Interaction logic for RaceTimePlayer.xaml
    /// </summary>
    public partial class RaceTimePlayer : UserControl
    {
        /// <summary>
        /// Both properties default to true, and their static callbacks change named XAML elements
        /// of the instance that changed.
        /// </summary>
        public static readonly DependencyProperty BarControlVisibleProperty = DependencyProperty.Register("BarControlVisible", typeof(bool), typeof(RaceTimePlayer), new PropertyMetadata(true, Callback));
        public static readonly DependencyProperty EditClockVisibilityProperty = DependencyProperty.Register("EditClockVisibility", typeof(bool), typeof(RaceTimePlayer), new PropertyMetadata(true, CallbackBtn));

        private static void Callback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RaceTimePlayer clock = d as RaceTimePlayer;
            if (clock != null)
            {
                // The callback reads the property rather than e.NewValue: true gives a 124 by 63
                // grid, false shrinks it to 82 by 27.
                clock.GridClock.Height = clock.BarControlVisible ? 63 : 27;
                clock.GridClock.Width = clock.BarControlVisible ? 124 : 82;
            }
        }
        private static void CallbackBtn(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RaceTimePlayer clock = d as RaceTimePlayer;
            if (clock != null)
            {
                var val = e.NewValue;
                // Visibility is changed only when the new value is a bool.
                if (val is bool)
                {
                    var check = (bool)val;
                    clock.BtnOpenFlyoutClock.Visibility = check ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
        public bool BarControlVisible
        {
            get { return (bool)GetValue(BarControlVisibleProperty); }
            set { SetValue(BarControlVisibleProperty, value); }
        }
        public bool EditClockVisibility
        {
            get { return (bool)GetValue(EditClockVisibilityProperty); }
            set { SetValue(EditClockVisibilityProperty, value); }
        }
        public RaceTimePlayer()
        {
            InitializeComponent();
        }

        private void BtnOpenFlyoutClock_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button toggles the flyout: it opens it when closed and closes it when open.
                if (!TimeFlyoutControl.IsOpen)
                {
                    var viewModel=this.DataContext as RaceTimeViewModel;
                    // If DataContext is not a RaceTimeViewModel, viewModel is null and this
                    // throws; the empty catch swallows it, so the flyout stays closed.
                    TimeTB.EditValue = viewModel.FormatedClockTime;
                    TimeFlyoutControl.PlacementTarget = CivilClockGauge;
                    TimeFlyoutControl.IsOpen = true;
                }
                else TimeFlyoutControl.IsOpen = false;
            }
            catch (Exception) { }
        }
        private void TimeTB_VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Focusing the editor when it becomes visible lets the user type at once.
            if (TimeTB.IsVisible) TimeTB.Focus();
        }
        private void TimeTB_GotFocus(object sender, RoutedEventArgs e)
        {
            if (TimeTB.IsVisible) TimeTB.CaretIndex = 0;
        }
        private void TimeTB_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Enter)
                {
                    // While the value is invalid, Enter is marked handled and the flyout stays
                    // open.
                    if (TimeTB.HasValidationError) e.Handled = true;
                    else OnFlyoutSvClose();
                }
            }
            catch (Exception) { }
        }

        private void TimeTB_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // The source is updated here so the view model gets the typed time even though the
                // flyout may then close.
                if (e.Key == Key.Enter) TimeTB.GetBindingExpression(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty).UpdateSource();
            }
            catch (Exception) { }
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!TimeTB.HasValidationError) OnFlyoutSvClose();
        }
        /// <summary>
        /// Enter and Save share this step, and it only ever closes the flyout.
        /// </summary>
        private void OnFlyoutSvClose()
        {
            if (TimeFlyoutControl.IsOpen) TimeFlyoutControl.IsOpen = false;
        }
    }
}

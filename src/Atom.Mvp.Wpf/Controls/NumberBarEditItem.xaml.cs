/*
 * Configures a numeric bar edit item whose spin editor takes its mask, step and bounds from
 * Decimals, MinValue and MaxValue. Each setter reapplies these settings only when the value really
 * changes, and the Loaded handler applies them once more. SetEditSettings does nothing unless
 * EditSettings is a SpinEditSettings, so changes made before that are picked up on load.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;

using System;
using System.Windows;

namespace Atom.Mvp.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for NumberBarEditItem.xaml
    /// </summary>
    public partial class NumberBarEditItem : BaseBarEditItem
    {
        public NumberBarEditItem()
        {
            InitializeComponent();
        }

        #region Properties

        private int _decimals = 0;

        public int Decimals
        {
            get
            {
                return _decimals;
            }
            set
            {
                if (_decimals != value)
                {
                    _decimals = value;
                    SetEditSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        private decimal? _minValue;
        public decimal? MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                if (_minValue != value)
                {
                    _minValue = value;
                    SetEditSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        private decimal? _maxValue;
        public decimal? MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                if (_maxValue != value)
                {
                    _maxValue = value;
                    SetEditSettings();
                }
            }
        }
        #endregion

        private void SetEditSettings()
        {
            if (EditSettings is SpinEditSettings spin)
            {
                // With no decimals the editor takes whole numbers only, stepping by 1.
                if (_decimals == 0)
                {
                    spin.Mask = "###0";
                    spin.IsFloatValue = false;
                    spin.Increment = 1;
                }
                else
                {
                    // Decimals must not be negative, since new string throws for a negative count.
                    // Example: Decimals 2 gives the mask "###0.00" and a step of 1 / 10^2 = 0.01.
                    spin.Mask = "###0." + new string('0', _decimals);
                    spin.IsFloatValue = true;
                    spin.Increment = (decimal)(1.0 / Math.Pow(10, _decimals));
                }

                // Null bounds are passed through unchanged.
                spin.MinValue = _minValue;
                spin.MaxValue = _maxValue;
            }
        }

        private void NumberBarEditItem_OnLoaded(object sender, RoutedEventArgs e)
        {
            SetEditSettings();
        }
    }
}

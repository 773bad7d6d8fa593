/*
 * Edits a TimeSpan through a masked TextEdit inside a bar edit item. When the templated editor
 * loads, the item keeps it, sets its mask and width, and hooks key, focus and text events on its
 * inner TextBox; these are unhooked on unload. Reading EditValue parses the text currently typed
 * rather than the stored value. Text changes cut extra fractional digits and strip minus signs
 * that are not allowed. An image fades with whether a value is present and with mouse hover, and
 * clicking it clears the value.
 */
using DevExpress.Xpf.Editors;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Atom.Mvp.Wpf.Controls;

/// <summary>
/// Interaction logic for TimeSpanBarEditItem.xaml
/// </summary>
public partial class TimeSpanBarEditItem : BaseBarEditItem
{
    public TimeSpanBarEditItem()
    {
        InitializeComponent();
    }

    #region Properties

    /// <summary>
    /// Set only between the editor's Loaded and Unloaded events; while it is null, mask changes and
    /// text parsing in EditValue are skipped.
    /// </summary>
    private TextEdit _textEdit;
    private bool _editHours = false;
    private int _decimals = 0;
    private bool _allowNegativeValue = false;
    /// <summary>
    /// Guards TextBox_TextChanged against running again when it rewrites the text itself.
    /// </summary>
    private bool _isUpdating = false;

    public bool EditHours
    {
        get
        {
            return _editHours;
        }
        set
        {
            _editHours = value;
            SetEditMask();
        }
    }

    public int Decimals
    {
        get
        {
            return _decimals;
        }
        set
        {
            _decimals = value;
            SetEditMask();
        }
    }

    /// <summary>
    /// Read whenever text is parsed; changing it does not rewrite text already typed.
    /// </summary>
    public bool AllowNegativeValue
    {
        get
        {
            return _allowNegativeValue;
        }
        set
        {
            _allowNegativeValue = value;
        }
    }

    /// <summary>
    /// Hides the base property. A read returns the value parsed from the typed text, and falls back
    /// to the stored value only while no editor is attached.
    /// </summary>
    public new object EditValue
    {
        get
        {
            TimeSpan? val = base.EditValue as TimeSpan?;

            if (_textEdit != null)
            {
                FrameworkElement element = _textEdit.EditCore;
                if (element is TextBox tb)
                {
                    Dispatcher.Invoke(() =>
                    {
                        // Commas count as decimal separators, and the sign is removed and
                        // reapplied after parsing. Example with Decimals 1: " -01:30.25" is cut to
                        // "01:30.2", and the result is negated only if negatives are allowed.
                        string s = tb.Text.Trim().Replace(',', '.');

                        bool sign = s.StartsWith('-');
                        s = s.Replace("-", string.Empty);

                        if (_decimals > 0)
                        {
                            int index = s.IndexOf('.');
                            if (index >= 0)
                            {
                                s = s.Substring(0, Math.Min(s.Length, index + 1 + _decimals));
                            }
                        }

                        val = Atom.Core.AtomConverter.ToTimeSpan24(s);

                        // When negatives are not allowed, a typed minus sign is dropped.
                        if (_allowNegativeValue && sign)
                        {
                            val = -val;
                        }
                    });
                }
            }

            return val;
        }
        set
        {
            base.EditValue = value;
        }
    }
    #endregion

    private void SetImageOpacity(object image)
    {
        if (image is Image img)
        {
            // Hidden when there is no value, fully opaque under the mouse, and 0.7 otherwise.
            img.Opacity = EditValue == null ? 0.0 : img.IsMouseOver ? 1.0 : 0.7;
        }
    }

    private void RefreshImageOpacity()
    {
        if (_textEdit != null)
        {
            var img = VisualHelper.FindVisualChild<Image>(_textEdit?.Parent as FrameworkElement);
            if (img != null)
            {
                SetImageOpacity(img);
            }
        }
    }

    private void SetEditMask()
    {
        if (_textEdit != null)
        {
            // Example: hours shown with Decimals 2 gives the mask "hh:mm:ss.ff" and a width of 55
            // + 5 + 2*5 = 70.
            string mask = _editHours ? "hh:mm:ss" : "mm:ss";
            int numChars = _editHours ? 55 : 40;

            if (_decimals > 0)
            {
                mask += "." + new string('f', _decimals);
                numChars += 5 + (_decimals * 5);
            }

            _textEdit.Mask = mask;
            _textEdit.Width = numChars;
        }
    }

    private void Image_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        // The value is cleared first, so the opacity is then worked out from the new value.
        EditValue = null;
        SetImageOpacity(sender);
    }

    private void Image_OnMouseEnter(object sender, MouseEventArgs e)
    {
        SetImageOpacity(sender);
    }

    private void Image_OnMouseLeave(object sender, MouseEventArgs e)
    {
        SetImageOpacity(sender);
    }

    private void PART_Editor_OnEditValueChanged(object sender, EditValueChangedEventArgs e)
    {
        RefreshImageOpacity();
    }

    private void PART_Editor_OnLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is TextEdit edit)
        {
            if (edit.EditCore is TextBox textBox)
            {
                _textEdit = edit;
                SetEditMask();
                RefreshImageOpacity();
                textBox.KeyUp += TextBox_KeyUp;
                textBox.LostFocus += TextBox_LostFocus;
                textBox.TextChanged += TextBox_TextChanged;
            }
        }
    }

    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (_isUpdating)
        {
            return;
        }

        if (_textEdit != null)
        {
            if (_textEdit.EditCore is TextBox textBox)
            {
                // Escapes the separators so the mask works as a TryParseExact format, e.g.
                // "mm:ss.ff" becomes "mm\:ss\.ff".
                string format = _textEdit.Mask.Replace(":", "\\:").Replace(".", "\\.");

                string s = textBox.Text.Replace(',', '.');

                if (_decimals > 0)
                {
                    int index = s.IndexOf('.');
                    if (index >= 0)
                    {
                        // If more fractional digits were typed than Decimals allows, the cut text
                        // is validated and stored when it parses. The box keeps the text as typed.
                        // Example with Decimals 2: "01:30.257" is parsed as "01:30.25".
                        string tmp = s.Substring(0, Math.Min(s.Length, index + 1 + _decimals));

                        if (s.Length > tmp.Length && TimeSpan.TryParseExact(tmp, format, System.Globalization.CultureInfo.InvariantCulture, out TimeSpan temp))
                        {
                            _textEdit.DoValidate();
                            EditValue = temp;
                        }
                    }
                }

                // Removes minus signs from the box when negatives are not allowed, even if the
                // rest fails to parse. _isUpdating stops the TextChanged raised by this rewrite
                // from running this block again.
                if (!_allowNegativeValue && s.Contains("-"))
                {
                    _isUpdating = true;

                    s = s.Replace("-", string.Empty);

                    if (TimeSpan.TryParseExact(s, format, System.Globalization.CultureInfo.InvariantCulture, out TimeSpan temp))
                    {
                        EditValue = temp;
                    }

                    textBox.Text = s;

                    _isUpdating = false;
                }
            }
        }
    }

    private void TextBox_KeyUp(object sender, KeyEventArgs e)
    {
        // These keys are skipped. Releasing any other key raises EditValueChanged, so listeners
        // see the text parsed so far.
        if (e.Key == Key.Enter || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Tab)
        {
            return;
        }

        RefreshImageOpacity();
        RaiseEditValueChanged();
    }

    private void TextBox_LostFocus(object sender, RoutedEventArgs e)
    {
        RefreshImageOpacity();
        RaiseEditValueChanged();
    }

    /// <summary>
    /// Removes the handlers added on load, so an editor that loads again is not hooked twice.
    /// </summary>
    private void PART_Editor_OnUnloaded(object sender, RoutedEventArgs e)
    {
        if (sender is TextEdit edit)
        {
            if (edit.EditCore is TextBox textBox)
            {
                _textEdit = null;
                textBox.KeyUp -= TextBox_KeyUp;
                textBox.LostFocus -= TextBox_LostFocus;
                textBox.TextChanged -= TextBox_TextChanged;
            }
        }
    }
}

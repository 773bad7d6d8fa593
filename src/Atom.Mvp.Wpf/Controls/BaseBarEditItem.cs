using System;

using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using System.Windows.Data;

namespace Atom.Mvp.Wpf.Controls;

public class BaseBarEditItem : BarEditItem
{
    private BindingBase _bindingSource;
    private object _lastEditValue;

    public BaseBarEditItem()
    {
        // The last value entered while the editor had no errors is the one a rollback puts back.
        EditValueChanged += (s, e) => { if (!HasErrors) _lastEditValue = EditValue; };
    }

    /// <summary>
    /// When true, Enter only moves the focus away and the value is kept as typed, not pushed back
    /// through a new binding.
    /// </summary>
    public bool CanLoseFocusOnEnterPress { get; set; }

    /// <summary>
    /// True while the editor of this item holds a value that failed validation.
    /// </summary>
    public bool HasErrors => Links.Count > 0 && (Links[0] as BarEditItemLink)?.Editor?.HasValidationError == true;

    /// <summary>
    /// Takes the EditValue binding off this item, keeping it for CreateBindingSource.
    /// </summary>
    public void ReleaseBindingSource()
    {
        _bindingSource = BindingOperations.GetBindingBase(this, EditValueProperty) ?? _bindingSource;
        BindingOperations.ClearBinding(this, EditValueProperty);
    }

    /// <summary>
    /// Sets the kept EditValue binding again, so the value is read anew from its source.
    /// </summary>
    public void CreateBindingSource()
    {
        if (_bindingSource != null)
        {
            BindingOperations.SetBinding(this, EditValueProperty, _bindingSource);
        }
    }

    /// <summary>
    /// Puts back the last value accepted without errors.
    /// </summary>
    public void RollBackLastEditValue()
    {
        EditValue = _lastEditValue;
    }

    /// <summary>
    /// Returns false when both bounds have values and min exceeds max; a null bound, or no mouse
    /// capture inside this item's editor, counts as valid. Auto-correct copies the other bound's
    /// value onto this item.
    /// </summary>
    public bool CheckIsBetweenMinMaxValues(BaseBarEditItem minItem, BaseBarEditItem maxItem, bool autoCorrect = false)
    {
        // Expects at least one link. The check runs only while the user is working this editor
        // with the mouse.
        if (((BarEditItemLink) Links[0]).Editor is BaseEdit editor && editor.IsMouseCaptureWithin)
        {
            var min = GetValueAsDouble(minItem);
            var max = GetValueAsDouble(maxItem);

            if (min.HasValue && max.HasValue && min.Value > max.Value)
            {
                if (autoCorrect)
                {
                    if (ReferenceEquals(this, minItem))
                    {
                        base.EditValue = maxItem.EditValue;
                    }
                    else if (ReferenceEquals(this, maxItem))
                    {
                        base.EditValue = minItem.EditValue;
                    }
                }

                return false;
            }
        }

        return true;
    }

    private double? GetValueAsDouble(BarEditItem ctrl)
    {
        // An EditValue of any other type counts as 0, not null. TimeSpans compare in seconds.
        double? val = 0;

        if (ctrl.EditValue != null)
        {
            if (ctrl.EditValue is int i)
            {
                val = i;
            }
            else if (ctrl.EditValue is double d)
            {
                val = d;
            }
            else if (ctrl.EditValue is decimal m)
            {
                val = (double)m;
            }
            else if (ctrl.EditValue is TimeSpan ts)
            {
                val = ts.TotalSeconds;
            }
        }
        else
        {
            val = null;
        }

        return val;
    }
}

/*
 * Wraps one stored custom field value as a bindable grid cell, keyed by event, session, car, lap
 * and field id. The constructor picks a single Value from the record's number, timespan or string
 * slot. The setters raise PropertyChanged only when the new value differs. Equals and GetHashCode
 * use the same seven fields, so two wrappers of the same record with equal values count as equal.
 */
using Atom.Mvp.Wpf;
using Atom.Mvp.Wpf.Controls.DataGrid;
using LorroRix.ObjectData;
using System;

namespace LorroRix.Client.ObjectData.ViewModel;

public class CustomValueViewModel : ViewModelBase, ICustomValue
{
    public CustomValueViewModel(CustomValue item)
    {
        // A null record leaves every id at 0 and Value null.
        if (item == null)
            return;

        _eventId = item.EventId;
        _carId = item.CarId;
        _id = item.Id;
        _lapNumber = item.LapNumber;
        _customFieldId = item.CustomFieldId;
        _sessionId = item.SessionId;

        _value = null;
        // The number slot wins over the timespan, and the string is used only when both are empty;
        // for example, NumberValue 3.5 with TimespanValue 90 gives 3.5, and a timespan of 90 alone
        // gives TimeSpan 00:01:30. If TimeSpan.FromSeconds throws, for example on an infinite or
        // out-of-range value, the catch keeps Value null.
        try
        {
            if (item.NumberValue.HasValue)
            {
                _value = item.NumberValue;
            }
            else if (item.TimespanValue.HasValue)
            {
                // Timespan wird als Double in seconds gespeichert
                // allein NaN wird nicht zugelassen als wert für eine Zeit
                if (!double.IsNaN(item.TimespanValue.Value))
                    _value = TimeSpan.FromSeconds(item.TimespanValue.Value);
            }
            else
            {
                _value = item.StringValue;
            }
        }
        catch (Exception)
        {
        }
    }

    private long _id;
    public long Id
    {
        get { return _id; }
        set
        {
            if (_id != value)
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }
    }

    private long _eventId;
    public long EventId
    {
        get { return _eventId; }
        set
        {
            if (_eventId != value)
            {
                _eventId = value;
                OnPropertyChanged("EventId");
            }
        }
    }

    private long _sessionId;
    public long SessionId
    {
        get { return _sessionId; }
        set
        {
            if (_sessionId != value)
            {
                _sessionId = value;
                OnPropertyChanged("SessionId");
            }
        }
    }

    private long _carId;
    public long CarId
    {
        get
        {
            return _carId;
        }
        set
        {
            if (_carId != value)
            {
                _carId = value;
                OnPropertyChanged("CarId");
            }
        }
    }

    private int _lapNumber;
    public int LapNumber
    {
        get
        {
            return _lapNumber;
        }
        set
        {
            if (_lapNumber != value)
            {
                _lapNumber = value;
                OnPropertyChanged("LapNumber");
            }
        }
    }

    private long _customFieldId;
    /// <summary>
    /// ParentColumnId is stored in _customFieldId, which the constructor fills from the record's
    /// CustomFieldId.
    /// </summary>
    public long ParentColumnId
    {
        get { return _customFieldId; }
        set
        {
            if (_customFieldId != value)
            {
                _customFieldId = value;
                OnPropertyChanged("ParentColumnId");
            }
        }
    }

    private object? _value;
    public object? Value
    {
        get { return _value; }
        set
        {
            // Compares references, so assigning a new boxed number equal to the current one still
            // raises PropertyChanged.
            if (_value != value)
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        // Folds in each field by multiplying by the prime and then XORing that field's hash, in
        // the order Equals checks them; a null Value adds 0. All the fields are settable, so keep
        // them unchanged while the instance is a key in a hashed collection.
        const int p = 16777619;
        int hash = unchecked((int)2166136261);

        hash = (hash * p) ^ _id.GetHashCode();
        hash = (hash * p) ^ _customFieldId.GetHashCode();
        hash = (hash * p) ^ _eventId.GetHashCode();
        hash = (hash * p) ^ _carId.GetHashCode();
        hash = (hash * p) ^ _sessionId.GetHashCode();
        hash = (hash * p) ^ _lapNumber.GetHashCode();
        hash = (hash * p) ^ (_value != null ? _value.GetHashCode() : 0);

        return hash;
    }

    /// <inheritdoc />
    public override bool Equals(object? obj)
    {
        if (obj is not CustomValueViewModel customValue)
            return false;

        // Value goes through object.Equals, so boxed values of the same type and amount match.
        return _id == customValue._id
            && _customFieldId == customValue._customFieldId
            && _eventId == customValue._eventId
            && _carId == customValue._carId
            && _sessionId == customValue._sessionId
            && _lapNumber == customValue._lapNumber
            && Equals(_value, customValue._value)
            ;
    }
}

/*
 * Builds the custom fields and the five custom views that the Zenvetor strategy screens use for an
 * event. CreateCustomFields asks the field proxy for one object per field and passes each to
 * AddField, which sets its event id, name, value type and parent scope plus only the defaults that
 * suit that type, then appends it to a list that is returned in creation order. Each CreateView
 * method asks the views proxy for a view, names it from CustomViewNames, and places static labels
 * and value cells at fixed pixel coordinates. A cell refers to its field only through an id that
 * ManagerCustomFields.GetCustomFieldId returns for a CustomFieldNames string, so those shared name
 * constants are the only link between the fields and the views. The private CreateField helpers
 * differ only in colours, and those colours mark each cell as computed, hand-entered, a parameter
 * or a choice.
 */
using System.Collections.Generic;
using LorroRix.StrategyEngine.Core;
using LorroRix.StrategyEngine.ISe.Model;
using LorroRix.StrategyEngine.ISe.Proxy;

namespace LorroRix.StrategyEngine.Zenvetor;

/// <summary>
/// Provide methods to create Zenvetor dedicated custom items.
/// </summary>
internal static class CustomItems
{
    /// <summary>
    /// value used when creating a custom field of Double type and value must be set automatically.
    /// </summary>
    public const double defaultDoubleValue = 0;

    /// <summary>
    /// Value used when creating a custom field of Integer type and value must be set automatically.
    /// </summary>
    public const int defaultIntegerValue = 0;

    /// <summary>
    /// This text is stored as an enum default and shown as a column header, so changing it changes
    /// both.
    /// </summary>
    public const string autoComboboxValue = "Auto";

    /// <summary>
    /// Used only in three-way choices, where it selects the Ref value shown in the Car Analysis
    /// "Default" column.
    /// </summary>
    public const string defaultComboboxValue = "Default";

    /// <summary>
    /// This is the last entry in every choice list built in CreateCustomFields, and the same text
    /// is the Manual column header in the Car Analysis view and the Manual header over the pace and
    /// stint columns in the Driver Analysis view.
    /// </summary>
    public const string manualComboboxValue = "Manual";

    /// <summary>
    /// Create every Zenvetor custom fields and their default values.
    /// </summary>
    /// <param name="eventId">Id of the event corresponding to those custom fields.</param>
    /// <param name="customFieldsProxy">Instance of <see cref="ISeCustomFieldsProxy"/>, corresponding to the storage of session's custom fields</param>
    /// <returns>A list filled with all new <see cref="ISeCustomField"/>.</returns>
    public static IEnumerable<ISeCustomField> CreateCustomFields(long eventId, ISeCustomFieldsProxy customFieldsProxy)
    {
        // The list is filled in call order. Callers receive the fields in exactly the sequence of
        // the AddField calls below.
        var fields = new List<ISeCustomField>();

        // With no proxy no field can be created, so an empty list is returned instead of throwing.
        if (customFieldsProxy == null)
        {
            // The return type is IEnumerable, so an empty sequence is the only sign a caller gets
            // that no proxy was supplied. No field object is created in that case.
            return fields;
        }

        #region Global

        // Positionally, "0" is the display format, the text lands in defaultStringValue and 10 in
        // defaultNumberValue. Because the field is Number, AddField ignores the text, so the
        // default is 10 laps shown with no decimals.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.LapsForTimeWindow, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.Event, "0", "Parameters not defined", ParametersGlobal.defaultLapsForTimeWindow);
        // This default of 0.05 is shown with the "0.00" format. The Global view labels it as lying
        // in ]0;1] and as a percentage of LapTimeRef.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.DeltaOfLapTimeRef, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.Event, "0.00", "Parameters not defined", ParametersGlobal.defaultPercentOfLapTimeRef);
        // The weight effect starts at 0.0 and is shown with three decimals. The Global view places
        // an "s/lap" unit label beside it.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.WeightEffect, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.Event, "0.000", "Parameters not defined", 0.0);
        // This is a global default of 2 stints. Each car's Auto and Manual counterparts are
        // created further down as CarCustom fields with a default of 0.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TyresStintsCountRef, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.Event, "0", "Parameters not defined", ParametersCar.defaultTyresStintsCount);
        // This is the event-level reference for tyre change time, and it starts at 0.0 with two
        // decimals. The Car Analysis view shows it in the Default column of the Tyres Change Time
        // row, next to the CarSession Auto and Manual fields created further down.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TyresChangeTimeRef, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.Event, "0.00", "Parameters not defined", 0.0);

        // In the C# string "\\:" becomes "\:", which escapes the separator so the format engine
        // prints it literally. The same applies to "\\." before the milliseconds.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.RaceTime, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.Session, "HH\\:mm\\:ss\\.fff", defaultTimespanValue: 0);
        // Race duration drops the milliseconds that RaceTime shows, so it displays as hours,
        // minutes and seconds only. It is a Session field like the rest of this group, not an
        // Event field like the parameters above.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.RaceDuration, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.Session, "HH\\:mm\\:ss", defaultTimespanValue: 0);
        // This is a String field, so any format argument would be ignored. "-" is shown until a
        // value is computed.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.RaceLapCount, ISeCustomFieldValueTypeEnum.String, ISeCustomFieldParentTypeEnum.Session, defaultStringValue: "-");
        // Race type is a String with the placeholder "-". It is the fourth row of the Global
        // view's session block and uses the same parameter style as Race Duration and Race Lap
        // Count.
        AddField(eventId, customFieldsProxy, fields, 
            CustomFieldNames.RaceType, 
            ISeCustomFieldValueTypeEnum.String,
            ISeCustomFieldParentTypeEnum.Session, 
            defaultStringValue: "-");
        // The winner's car number is stored as a String rather than a Number, which lets it hold
        // the "-" placeholder until a winner is known.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.WinnerCarNumber, ISeCustomFieldValueTypeEnum.String, ISeCustomFieldParentTypeEnum.Session, defaultStringValue: "-");
        // This uses the same HH:mm:ss.fff format as RaceTime, so the winner's finishing time and
        // the race time read alike in the Global view.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.WinnerEndRacetime, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.Session, "HH\\:mm\\:ss\\.fff", defaultTimespanValue: 0);
        // Like RaceLapCount, the winner's lap count is a String field with a "-" placeholder, and
        // the Global view shows it with the StringSingle item type.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.WinnerEndLapCount, ISeCustomFieldValueTypeEnum.String, ISeCustomFieldParentTypeEnum.Session, defaultStringValue: "-");

        #endregion

        #region Car Analysis

        #region Car Analysis-Variables

        // No default is passed, so the String default "Parameters not defined" from AddField's
        // signature is stored.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.CarNb, ISeCustomFieldValueTypeEnum.String, ISeCustomFieldParentTypeEnum.CarSession);
        // This call and every later one use the CarSession parent type, unlike the Event and
        // Session fields of the Global block. Lap counts here use the "0" format, so no decimals
        // are shown.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.CurrentStintLapCount, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        // Stint durations use HH:mm:ss without milliseconds. The same format is used for the fuel
        // stint duration, the last stint duration and the drive times further down.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.CurrentStintDuration, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "HH\\:mm\\:ss", defaultTimespanValue: 0);
        // This field holds a lap number with no decimals and a starting value of 0. None of the
        // views built in this class places a cell for it.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.CurrentStintEndLapNumber, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        // Slack time is the only CarSession timespan in this block shown as mm:ss.fff, so hours
        // are not displayed. The Car Analysis view gives it a 70 px cell in the End Lap block.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.SlackTime, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "mm\\:ss\\.fff", defaultTimespanValue: 0);
        // No default is passed, so car position starts as the String default from AddField's
        // signature, the same text used for CarNb.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.CarPosition, ISeCustomFieldValueTypeEnum.String, ISeCustomFieldParentTypeEnum.CarSession);
        // The end lap count starts at 0 with no decimals. Car Analysis shows it in a 50 px cell at
        // x 370, on the first row of the End Lap block.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.EndLapCount, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        // The end time keeps the milliseconds and so needs the wider 80 px cell that Car Analysis
        // gives it in the End Lap block.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.EndTime, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "HH\\:mm\\:ss\\.fff", defaultTimespanValue: 0);
        // The sequence is free text. Car Analysis shows it 200 px wide in the parameter-label
        // style, on the first row under "- Computed Remaining Stints -".
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Sequence, ISeCustomFieldValueTypeEnum.String, ISeCustomFieldParentTypeEnum.CarSession);
        // The laps and duration summaries are Strings with the default text from AddField's
        // signature. Car Analysis shows them as the two rows below Sequence, in the Auto style.
        AddField(eventId, customFieldsProxy, fields, 
            CustomFieldNames.LapsSummary,
            ISeCustomFieldValueTypeEnum.String,
            ISeCustomFieldParentTypeEnum.CarSession);
        AddField(eventId, customFieldsProxy, fields, 
            CustomFieldNames.DurationSummary,
            ISeCustomFieldValueTypeEnum.String, 
            ISeCustomFieldParentTypeEnum.CarSession);
        // The four driver blocks that follow each create a name, a laps string and two drive
        // times. Only the digit in the name and the CustomFieldNames constant change from one
        // block to the next.
        AddField(eventId, customFieldsProxy, fields, 
            CustomFieldNames.Driver1Name, 
            ISeCustomFieldValueTypeEnum.String,
            ISeCustomFieldParentTypeEnum.CarSession);
        // The driver laps field is a String, not a Number. Driver Analysis shows it under the
        // "Laps" and "Valid/Total" headers.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver1Laps, ISeCustomFieldValueTypeEnum.String, ISeCustomFieldParentTypeEnum.CarSession);
        // Actual and total drive times share the HH:mm:ss format with a 0 default. Driver Analysis
        // shows them side by side in the "Actual Driving" and "Total Driving" columns.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.ActualDriveTime1, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "HH\\:mm\\:ss", defaultTimespanValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TotalDriveTime1, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "HH\\:mm\\:ss", defaultTimespanValue: 0);
        AddField(eventId, customFieldsProxy, fields, 
            CustomFieldNames.Driver2Name, 
            ISeCustomFieldValueTypeEnum.String,
            ISeCustomFieldParentTypeEnum.CarSession);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver2Laps, ISeCustomFieldValueTypeEnum.String, ISeCustomFieldParentTypeEnum.CarSession);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.ActualDriveTime2, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "HH\\:mm\\:ss", defaultTimespanValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TotalDriveTime2, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "HH\\:mm\\:ss", defaultTimespanValue: 0);
        AddField(eventId, customFieldsProxy, fields,
            CustomFieldNames.Driver3Name, 
            ISeCustomFieldValueTypeEnum.String,
            ISeCustomFieldParentTypeEnum.CarSession);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver3Laps, ISeCustomFieldValueTypeEnum.String, ISeCustomFieldParentTypeEnum.CarSession);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.ActualDriveTime3, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "HH\\:mm\\:ss", defaultTimespanValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TotalDriveTime3, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "HH\\:mm\\:ss", defaultTimespanValue: 0);
        AddField(eventId, customFieldsProxy, fields, 
            CustomFieldNames.Driver4Name, 
            ISeCustomFieldValueTypeEnum.String,
            ISeCustomFieldParentTypeEnum.CarSession);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver4Laps, ISeCustomFieldValueTypeEnum.String, ISeCustomFieldParentTypeEnum.CarSession);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.ActualDriveTime4, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "HH\\:mm\\:ss", defaultTimespanValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TotalDriveTime4, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "HH\\:mm\\:ss", defaultTimespanValue: 0);

        // Computed paces start at 0 and show three decimals. Driver Analysis lists them in the
        // "Computed Pace" column, one row per driver.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver1PaceAuto, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.000", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver2PaceAuto, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.000", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver3PaceAuto, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.000", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver4PaceAuto, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.000", defaultNumberValue: 0);

        // Hand-entered paces use the same three-decimal format as the computed ones, so the two
        // columns line up in Driver Analysis.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver1PaceManual, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.000", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver2PaceManual, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.000", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver3PaceManual, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.000", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver4PaceManual, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.000", defaultNumberValue: 0);

        // The default string must be one of EnumValues. "Auto" is in the two-item list {Auto,
        // Manual}. Driver pace and stint choices have no Default option because no Ref field is
        // created for them.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver1PaceChoice, ISeCustomFieldValueTypeEnum.Enumeration, ISeCustomFieldParentTypeEnum.CarSession, defaultStringValue: autoComboboxValue, EnumValue: new() { autoComboboxValue, manualComboboxValue });
        // Each call builds its own list with a target-typed new(), so editing the choices of one
        // driver never changes another driver's list.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver2PaceChoice, ISeCustomFieldValueTypeEnum.Enumeration, ISeCustomFieldParentTypeEnum.CarSession, defaultStringValue: autoComboboxValue, EnumValue: new() { autoComboboxValue, manualComboboxValue });
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver3PaceChoice, ISeCustomFieldValueTypeEnum.Enumeration, ISeCustomFieldParentTypeEnum.CarSession, defaultStringValue: autoComboboxValue, EnumValue: new() { autoComboboxValue, manualComboboxValue });
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver4PaceChoice, ISeCustomFieldValueTypeEnum.Enumeration, ISeCustomFieldParentTypeEnum.CarSession, defaultStringValue: autoComboboxValue, EnumValue: new() { autoComboboxValue, manualComboboxValue });

        // Stint counts are whole numbers shown with the "0" format. Driver Analysis draws the Auto
        // and Manual counts in 30 px cells under "Consecutive Stints".
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver1StintsAuto, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver2StintsAuto, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver3StintsAuto, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver4StintsAuto, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);

        // Manual stint counts mirror the Auto ones: same format, same 0 default, same CarSession
        // scope.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver1StintsManual, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver2StintsManual, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver3StintsManual, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver4StintsManual, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);

        // Stint choices use the same two-item list as the pace choices, with "Auto" preselected.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver1StintsChoice, ISeCustomFieldValueTypeEnum.Enumeration, ISeCustomFieldParentTypeEnum.CarSession, defaultStringValue: autoComboboxValue, EnumValue: new() { autoComboboxValue, manualComboboxValue });
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver2StintsChoice, ISeCustomFieldValueTypeEnum.Enumeration, ISeCustomFieldParentTypeEnum.CarSession, defaultStringValue: autoComboboxValue, EnumValue: new() { autoComboboxValue, manualComboboxValue });
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver3StintsChoice, ISeCustomFieldValueTypeEnum.Enumeration, ISeCustomFieldParentTypeEnum.CarSession, defaultStringValue: autoComboboxValue, EnumValue: new() { autoComboboxValue, manualComboboxValue });
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.Driver4StintsChoice, ISeCustomFieldValueTypeEnum.Enumeration, ISeCustomFieldParentTypeEnum.CarSession, defaultStringValue: autoComboboxValue, EnumValue: new() { autoComboboxValue, manualComboboxValue });

        // From here on most quantities come as a Ref, Auto, Manual and Choice group. The lap time
        // group uses mm:ss.fff, so lap times show minutes, seconds and milliseconds.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.LapTimeRef, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "mm\\:ss\\.fff", defaultTimespanValue: 0);
        // The automatic lap time fills the Auto column at x 210 of the Car Lap Time row.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.LapTimeAuto, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "mm\\:ss\\.fff", defaultTimespanValue: 0);
        // The manual lap time fills the Manual column at x 280 and is drawn in the white-text
        // Manual style.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.LapTimeManual, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "mm\\:ss\\.fff", defaultTimespanValue: 0);
        // This list has three items, Auto, Default and Manual. Default matches the Ref field that
        // the Car Analysis view shows in its "Default" column.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.LapTimeChoice, ISeCustomFieldValueTypeEnum.Enumeration, ISeCustomFieldParentTypeEnum.CarSession, defaultStringValue: autoComboboxValue, EnumValue: new() { autoComboboxValue, defaultComboboxValue, manualComboboxValue });

        // Fuel stint lengths are lap counts with no decimals. Ref, Auto and Manual all start at 0,
        // and the row has its own three-way choice.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.FuelStintLapCountRef, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.FuelStintLapCountAuto, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.FuelStintLapCountManual, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        // This choice list repeats the three-item order Auto, Default, Manual, matching the column
        // order of the Car Analysis view.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.FuelStintLapCountChoice, ISeCustomFieldValueTypeEnum.Enumeration, ISeCustomFieldParentTypeEnum.CarSession, defaultStringValue: autoComboboxValue, EnumValue: new() { autoComboboxValue, defaultComboboxValue, manualComboboxValue });

        // No choice field is created for fuel stint duration, so the Car Analysis view leaves the
        // Choice column empty on this row.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.FuelStintDurationRef, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "HH\\:mm\\:ss", defaultTimespanValue: 0);
        // The Auto and Manual fuel stint durations share the Ref field's HH:mm:ss format and 0
        // default.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.FuelStintDurationAuto, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "HH\\:mm\\:ss", defaultTimespanValue: 0);
        // Together with the Ref and Auto fields, this fills the three value columns of the Fuel
        // Stint Duration row. That row has no Choice cell.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.FuelStintDurationManual, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "HH\\:mm\\:ss", defaultTimespanValue: 0);

        // Fuel pit stop values show two decimals. Car Analysis labels the row "Pit Stop Fuel" with
        // the unit "(s)".
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.FuelPitStopRef, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.00", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.FuelPitStopAuto, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.00", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.FuelPitStopManual, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.00", defaultNumberValue: 0);
        // The pit stop choice offers all three options, so Default selects FuelPitStopRef.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.FuelPitStopChoice, ISeCustomFieldValueTypeEnum.Enumeration, ISeCustomFieldParentTypeEnum.CarSession, defaultStringValue: autoComboboxValue, EnumValue: new() { autoComboboxValue, defaultComboboxValue, manualComboboxValue });

        // No CarSession Ref is created for the tyre stint count. The Default column of its row
        // shows the Event-level TyresStintsCountRef created in the Global block.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TyresStintsCountAuto, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TyresStintsCountManual, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        // This three-way choice lets Default select the Event-level reference count rather than a
        // CarSession field.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TyresStintsCountChoice, ISeCustomFieldValueTypeEnum.Enumeration, ISeCustomFieldParentTypeEnum.CarSession, defaultStringValue: autoComboboxValue, EnumValue: new() { autoComboboxValue, defaultComboboxValue, manualComboboxValue });

        // The tyre stint lap count has Ref, Auto and Manual fields but no choice field, so the Car
        // Analysis row for it has no Choice cell.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TyresStintLapCountRef, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TyresStintLapCountAuto, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TyresStintLapCountManual, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);

        // As with the stint count, the Ref for tyre change time is the Event-level field created
        // in the Global block, so only Auto and Manual exist at CarSession level.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TyresChangeTimeAuto, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.00", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TyresChangeTimeManual, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.00", defaultNumberValue: 0);
        // The Default option here points the user at the Event-level TyresChangeTimeRef.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TyresChangeTimeChoice, ISeCustomFieldValueTypeEnum.Enumeration, ISeCustomFieldParentTypeEnum.CarSession, defaultStringValue: autoComboboxValue, EnumValue: new() { autoComboboxValue, defaultComboboxValue, manualComboboxValue });

        // The combined fuel and tyre pit stop has Ref, Auto and Manual values but no choice field.
        // Car Analysis shows all three in the Auto style.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TyresPitStopRef, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.00", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TyresPitStopAuto, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.00", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TyresPitStopManual, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.00", defaultNumberValue: 0);

        // The last pit stop is a complete group of Ref, Auto, Manual and Choice with two decimals,
        // shown in Car Analysis with the same styles as Pit Stop Fuel.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.LastPitStopRef, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.00", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.LastPitStopAuto, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.00", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.LastPitStopManual, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0.00", defaultNumberValue: 0);
        // With Auto preselected and Default available, this follows the same three-way pattern as
        // the other full groups.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.LastPitStopChoice, ISeCustomFieldValueTypeEnum.Enumeration, ISeCustomFieldParentTypeEnum.CarSession, defaultStringValue: autoComboboxValue, EnumValue: new() { autoComboboxValue, defaultComboboxValue, manualComboboxValue });

        // The last stint gets only a lap count and a duration, with no Ref, Manual or Choice. Car
        // Analysis fills only the Auto column for these two rows.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.LastStintLapCount, ISeCustomFieldValueTypeEnum.Number, ISeCustomFieldParentTypeEnum.CarSession, "0", defaultNumberValue: 0);
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.LastStintDuration, ISeCustomFieldValueTypeEnum.Timespan, ISeCustomFieldParentTypeEnum.CarSession, "HH\\:mm\\:ss", defaultTimespanValue: 0);

        #endregion

        #region Car Analysis-Parameters

        // The tyre degradation text is the only field of the Tyres Analysis view, which shows it
        // as a multi-line string.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TyresDegradation, ISeCustomFieldValueTypeEnum.String, ISeCustomFieldParentTypeEnum.CarSession);

        #endregion

        #region Car Analysis-Stats

        // The track evolution text is the only field of the Track Analysis view.
        AddField(eventId, customFieldsProxy, fields, CustomFieldNames.TrackEvolution, ISeCustomFieldValueTypeEnum.String, ISeCustomFieldParentTypeEnum.CarSession);

        #endregion

        #endregion

        // The returned list holds every field created above, in call order, whether or not each
        // one is placed in a view.
        return fields;
    }

    /// <summary>
    /// Creates a field through the proxy, fills in the settings that apply to its value type, and
    /// appends it to the list. Optional parameters that don't apply to the value type are ignored.
    /// </summary>
    private static void AddField(long eventId, ISeCustomFieldsProxy customFieldsProxy, List<ISeCustomField> fields, string Name, ISeCustomFieldValueTypeEnum valueType, ISeCustomFieldParentTypeEnum parentType,
        string displayFormat = "",
        string defaultStringValue = "Parameters not defined",
        double? defaultNumberValue = default,
        double? defaultTimespanValue = default,
        List<string> EnumValue = null)
    {
        // The proxy is used without a null check. CreateCustomFields filters out a null proxy
        // before the first call.
        var field = customFieldsProxy.CreateObject();

        // Identity and scope are written before the switch. The switch reads field.ValueType back
        // from the object, so moving these lines after it would make the branch depend on what
        // CreateObject left in that property.
        field.EventId = eventId;
        field.Name = Name;
        field.ValueType = valueType;
        // Session, Event and CarSession are passed by the callers. AddField stores the parent type
        // without checking it against the value type.
        field.ParentType = parentType;

        // Only the properties that match the value type are set. A display format passed for a
        // String or Enumeration field is dropped, and so is a string default passed for a Number or
        // Timespan field.
        switch (field.ValueType)
        {
            // A String field stores only its default text. If defaultStringValue is not passed,
            // the signature's "Parameters not defined" is stored.
            case ISeCustomFieldValueTypeEnum.String: // String
                field.DefaultStringValue = defaultStringValue;
                break;
            // DefaultNumberValue is nullable, but every Number call in CreateCustomFields passes a
            // value, either positionally in the Global block or as defaultNumberValue, so no
            // Number field is left null.
            case ISeCustomFieldValueTypeEnum.Number: // Number
                field.DefaultNumberValue = defaultNumberValue;
                field.DisplayFormat = displayFormat;
                break;
            // Every Timespan call passes defaultTimespanValue: 0 together with a format string, so
            // each timespan starts at zero and is shown with the given pattern.
            case ISeCustomFieldValueTypeEnum.Timespan: // Timespan
                field.DefaultTimespanValue = defaultTimespanValue;
                field.DisplayFormat = displayFormat;
                break;
            // An Enumeration field gets no display format. Its default string must be one of its
            // EnumValues, because it is the entry preselected in the combobox.
            case ISeCustomFieldValueTypeEnum.Enumeration: // Enumeration
                // The list is assigned as passed. Each call site builds a new list, so no two
                // fields share one.
                field.EnumValues = EnumValue;
                // In CreateCustomFields every enumeration passes autoComboboxValue here, so each
                // choice starts on "Auto".
                field.DefaultStringValue = defaultStringValue;
                break;
        }

        // Duplicate names are not checked. Calling AddField twice with the same name adds two
        // entries.
        fields.Add(field);
    }


    #region Create CustomView

    /// <summary>
    /// Creates a custom view dedicated to Zenvetor,  instance of <see cref="ISeCustomViewsProxy"/>.
    /// </summary>
    /// <param name="eventId">event id that corresponds to the current session.</param>
    /// <param name="customViewsProxy">instance of <see cref="ISeCustomViewsProxy"/> containing the list of custom view used in this session.</param>
    /// <returns>a valid instance of custom view.</returns>
    public static ISeCustomView CreateViewGlobal(long eventId, ISeCustomViewsProxy customViewsProxy)
    {
        // Layout is in pixels. rowY is the line pitch, and each "startY = startY + rowY" inside a
        // call moves down one row before the label and its field, which then share that same y.
        const int rowY = 18;
        // colX1 is used only as a width here: 100 px for the session value cells, and as a base
        // for the derived widths 55 and 50 further down.
        const int colX1 = 100;
        const int colX2 = 160;
        // startY begins at 0 for the header row. Every later row is placed by adding rowY, so the
        // rows of the first blocks fall at 18, 36, 54 and so on.
        int startY = 0;

        //Instantiate custom view.
        var customView = customViewsProxy.CreateObject();
        // The view is tied to the same event id that the custom fields were created with.
        customView.EventId = eventId;
        // The view's name comes from CustomViewNames, so any lookup of this view must use that
        // exact text.
        customView.Name = CustomViewNames.Global;


        //Summary and Analysis
        ISeDisplayLabelInformation Lb = CreateLabel(customViewsProxy, "- Session Parameters -", 95, startY, 160, rowY);
        // Labels and fields are added with separate methods. A label is static text and is not
        // tied to any custom field.
        customView.AddDisplayLabelInformation(Lb);

        // The field for this row sits at x 180. Label width 100 plus x 10 leaves a gap before it.
        Lb = CreateLabel(customViewsProxy, "Race Time", 10, startY = startY + rowY, 100, rowY);
        customView.AddDisplayLabelInformation(Lb);
        // The id is looked up by name, so the text in CustomFieldNames must match the name the
        // field was created with in CreateCustomFields.
        long fieldId1 = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.RaceTime);
        // Race Time uses the Auto style, while the next three rows use the LorroRix parameter
        // style, so the rows differ only in colours.
        var cF1 = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId1, 180, startY, colX1, rowY);
        // The Race Time cell lands at (180, 18), 100 px wide, level with its label.
        customView.AddDisplayFieldInformation(cF1);

        // Race Duration is the second row, at y 36.
        Lb = CreateLabel(customViewsProxy, "Race Duration", 10, startY = startY + rowY, 100, rowY);
        customView.AddDisplayLabelInformation(Lb);
        // RaceDuration is a Timespan field, and the cell uses the Timespan item type to match.
        long fieldId2 = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.RaceDuration);
        var cF2 = CreateFieldParamLorroRix(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId2, 180,
            startY, colX1, rowY);
        // This cell is at (180, 36) with the LorroRix parameter style.
        customView.AddDisplayFieldInformation(cF2);

        Lb = CreateLabel(customViewsProxy, "Race Lap Count", 10, startY = startY + rowY, 100, rowY);
        customView.AddDisplayLabelInformation(Lb);
        // RaceLapCount was created as a String, so the cell uses StringSingle rather than Numeric.
        long fieldId3 = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.RaceLapCount);
        var cF3 = CreateFieldParamLorroRix(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId3, 180,
            startY, colX1, rowY);
        // The lap count row is at y 54.
        customView.AddDisplayFieldInformation(cF3);

        Lb = CreateLabel(customViewsProxy, "Race Type", 10, startY = startY + rowY, 100, rowY);
        customView.AddDisplayLabelInformation(Lb);
        // RaceType is a String field and is likewise shown as StringSingle.
        long fieldId4 = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.RaceType);
        var cF4 = CreateFieldParamLorroRix(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId4, 180,
            startY, colX1, rowY);
        // Race Type is the last session row, at y 72.
        customView.AddDisplayFieldInformation(cF4);

        // The winner header row is at y 90, at x 145 with a width of 100.
        Lb = CreateLabel(customViewsProxy, "- Winner -", 145, startY = startY + rowY, 100, rowY);
        customView.AddDisplayLabelInformation(Lb);

        // colX2 (160) is used as the label width here, because these labels are longer than the
        // 100 px used above.
        Lb = CreateLabel(customViewsProxy, "Winner Car Number", 10, startY = startY + rowY, colX2, rowY);
        customView.AddDisplayLabelInformation(Lb);
        // The three winner rows at y 108, 126 and 144 all use the Auto style.
        long fieldId5 = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.WinnerCarNumber);
        var cF5 = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId5, 180, startY, colX1,
            rowY);
        // The winner car number is shown as StringSingle, matching its String value type.
        customView.AddDisplayFieldInformation(cF5);

        Lb = CreateLabel(customViewsProxy, "Winner End Race Time", 10, startY = startY + rowY, colX2, rowY);
        customView.AddDisplayLabelInformation(Lb);
        // The id is looked up with WinnerEndRacetime, spelled with a lowercase "t", which must
        // match the constant used when the field was created.
        long fieldId6 = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.WinnerEndRacetime);
        var cF6 = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId6, 180, startY, colX1,
            rowY);
        // This cell uses the Timespan item type, like Race Time.
        customView.AddDisplayFieldInformation(cF6);

        Lb = CreateLabel(customViewsProxy, "Winner End Lap Count", 10, startY = startY + rowY, colX2, rowY);
        customView.AddDisplayLabelInformation(Lb);
        // The winner lap count is a String field, so the cell is StringSingle.
        long fieldId7 = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.WinnerEndLapCount);
        var cF7 = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId7, 180, startY, colX1,
            rowY);
        customView.AddDisplayFieldInformation(cF7);

        // This header sits at y 162. It starts further left at x 50 and is 220 px wide to fit its
        // longer text.
        Lb = CreateLabel(customViewsProxy, "- Parameters for SE Moving Average -", 50, startY = startY + rowY,
            220, rowY);
        customView.AddDisplayLabelInformation(Lb);

        Lb = CreateLabel(customViewsProxy, "Nb of Laps for TimeWindow", 10, startY = startY + rowY, colX2, rowY);
        customView.AddDisplayLabelInformation(Lb);
        // LapsForTimeWindow is an Event-level Number field, so the cell is Numeric.
        long fieldId8 = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.LapsForTimeWindow);
        // Global parameters are narrowed to colX1 - 45 = 55 px, which leaves room for the unit
        // label at x 240.
        var cF8 = CreateFieldGlobalParam(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId8, 180, startY,
            colX1 - 45, rowY);
        // The laps-per-window cell sits at (180, 180) and is 55 px wide, ending at x 235.
        customView.AddDisplayFieldInformation(cF8);

        // The unit label begins at x 240, 5 px right of the cell's end, and is 50 px wide (colX1 -
        // 50) on the same y of 180.
        Lb = CreateLabel(customViewsProxy, "laps", 240, startY, colX1 - 50, rowY);
        customView.AddDisplayLabelInformation(Lb);

        // This adds 9 px on top of the next row step, giving 27 px instead of 18. That makes room
        // for the two note labels drawn at startY - 9 and startY + 9 around the Delta field.
        startY += rowY - 9;
        // After the extra 9 px from the previous line, the Delta row lands at 189 + 18 = 207.
        Lb = CreateLabel(customViewsProxy, "Delta of LapTimeRef", 10, startY = startY + rowY, colX2, rowY);
        customView.AddDisplayLabelInformation(Lb);
        // DeltaOfLapTimeRef is an Event-level Number with two decimals.
        long fieldId9 = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.DeltaOfLapTimeRef);
        var cF9 = CreateFieldGlobalParam(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId9, 180, startY,
            colX1 - 45, rowY);
        customView.AddDisplayFieldInformation(cF9);
        customView.AddDisplayFieldInformation(cF9);
        // These two note lines sit 9 px above and 9 px below the Delta field's y, for example at
        // 180 and 198 when the field is at 189.
        Lb = CreateLabel(customViewsProxy, "between ]0;1]", 240, startY - 9, 200, rowY);
        // With the Delta row at 207, this note is drawn at y 198.
        customView.AddDisplayLabelInformation(Lb);
        // This note is drawn at y 216, below the Delta row.
        Lb = CreateLabel(customViewsProxy, "in % of the LapTimeRef", 240, startY + 9, 200, rowY);
        customView.AddDisplayLabelInformation(Lb);

        // The extra 15 px clears the second note line drawn at startY + 9 before the Weight Effect
        // row starts.
        Lb = CreateLabel(customViewsProxy, "Weight Effect", 10, startY = startY + rowY + 15, colX2, rowY);
        // Weight Effect lands at 207 + 18 + 15 = 240, so its row starts below the second note that
        // ends at 216 + 18 = 234.
        customView.AddDisplayLabelInformation(Lb);
        // WeightEffect is an Event-level Number with three decimals and a starting value of 0.0.
        long fieldId10 = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.WeightEffect);
        var cF10 = CreateFieldGlobalParam(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId10, 180, startY,
            colX1 - 45, rowY);
        customView.AddDisplayFieldInformation(cF10);
        customView.AddDisplayFieldInformation(cF10);
        // The "s/lap" unit label uses the same x 240 as the other unit labels of this block.
        Lb = CreateLabel(customViewsProxy, "s/lap", 240, startY, 200, rowY);
        customView.AddDisplayLabelInformation(Lb);
        // The view is returned to the caller without being stored here.
        return customView;
    }

    /// <summary>
    /// Creates a custom view dedicated to Zenvetor,  instance of <see cref="ISeCustomViewsProxy"/>.
    /// </summary>
    /// <param name="eventId">event id that corresponds to the current session.</param>
    /// <param name="customViewsProxy">instance of <see cref="ISeCustomViewsProxy"/> containing the list of custom view used in this session.</param>
    /// <returns>a valid instance of custom view.</returns>
    public static ISeCustomView CreateViewCarAnalysis(long eventId, ISeCustomViewsProxy customViewsProxy)
    {
        // Columns are 140 for Default/Ref, 210 for Auto, 280 for Manual, 347 for the unit and 385
        // for Choice. Each value cell is colX2 = 65 px wide.
        const int rowY = 18;
        // In this view colX1 is used only for label widths, as colX1 - 50 = 50 for the Sequence
        // rows and colX1 - 20 = 80 for the End Lap labels.
        const int colX1 = 100;
        // The 65 px cell width leaves 5 px between the Default (140), Auto (210) and Manual (280)
        // columns, which are 70 px apart.
        const int colX2 = 65;
        // The header row is at y 0. The rows then go down in 18 px steps to Duration at y 342,
        // before startY is moved back for the End Lap block.
        int startY = 0;

        //Instantiate custom view.
        var customView = customViewsProxy.CreateObject();
        customView.EventId = eventId;
        customView.Name = CustomViewNames.CarAnalysis;

        //Lap time
        ISeDisplayLabelInformation label = CreateLabel(customViewsProxy, "Variables", 10, startY, 125, rowY);
        customView.AddDisplayLabelInformation(label);

        // The header text reuses the combobox constants, so the column titles read the same as the
        // entries in the choice drop-downs.
        label = CreateLabel(customViewsProxy, defaultComboboxValue, 140, startY, colX2, rowY);
        // This header is at x 140, above the Ref cells.
        customView.AddDisplayLabelInformation(label);

        // This header is at x 210, above the computed cells.
        label = CreateLabel(customViewsProxy, autoComboboxValue, 210, startY, colX2, rowY);
        customView.AddDisplayLabelInformation(label);

        // This header is at x 280, above the hand-entered cells.
        label = CreateLabel(customViewsProxy, manualComboboxValue, 280, startY, colX2, rowY);
        customView.AddDisplayLabelInformation(label);

        // The unit column at x 347 has no header. Choice sits at x 385, right of the 35 px unit
        // labels.
        label = CreateLabel(customViewsProxy, "Choice", 385, startY, colX2, rowY);
        customView.AddDisplayLabelInformation(label);

        // The Car Lap Time row is at y 18.
        label = CreateLabel(customViewsProxy, "Car Lap Time", 10, startY = startY + rowY, 125, rowY);
        customView.AddDisplayLabelInformation(label);

        long fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.LapTimeRef);
        // The Ref cell uses the LorroRix parameter style, which sets it apart from the computed
        // Auto cell beside it.
        ISeDisplayFieldInformation cF = CreateFieldParamLorroRix(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, 140, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.LapTimeAuto);
        // The Auto cell uses the computed style and the Timespan item type to match LapTimeAuto.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, 210, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.LapTimeManual);
        // The Manual cell has white text, the only difference between CreateFieldManual and
        // CreateFieldAuto.
        cF = CreateFieldManual(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, 280, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        // Unit labels are 35 px wide from x 347, so they end at 382, just before the Choice column
        // at 385.
        label = CreateLabel(customViewsProxy, "time", 347, startY, 35, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.LapTimeChoice);
        // Enumeration fields are always placed with the Combobox item type and the
        // CreateFieldChoice style in this class.
        cF = CreateFieldChoice(customViewsProxy, ISeViewItemTypeEnum.Combobox, fieldId, 385, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        // The dashed label is a visual separator that takes up one full row.
        label = CreateLabel(customViewsProxy, "--------------------------------------------------------------------------", 10, startY = startY + rowY, 440, rowY);
        // This separator is at y 36 and is 440 px wide, spanning every column up to the Choice
        // cells.
        customView.AddDisplayLabelInformation(label);

        //Fuel
        label = CreateLabel(customViewsProxy, "Fuel Stint Lap Count", 10, startY = startY + rowY, 125, rowY);
        // The Fuel Stint Lap Count row is at y 54.
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.FuelStintLapCountRef);
        // The Ref lap count is Numeric because FuelStintLapCountRef is a Number field.
        cF = CreateFieldParamLorroRix(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 140, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.FuelStintLapCountAuto);
        // The computed lap count fills the Auto column.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 210, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.FuelStintLapCountManual);
        // The hand-entered lap count fills the Manual column.
        cF = CreateFieldManual(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 280, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        // The "laps" unit label shares the row's y of 54.
        label = CreateLabel(customViewsProxy, "laps", 347, startY, 35, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.FuelStintLapCountChoice);
        // The choice combobox for fuel stint lap count is on the same row as its three value
        // cells.
        cF = CreateFieldChoice(customViewsProxy, ISeViewItemTypeEnum.Combobox, fieldId, 385, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        label = CreateLabel(customViewsProxy, "Fuel Stint Duration", 10, startY = startY + rowY, 125, rowY);
        // The Fuel Stint Duration row is at y 72 and has value cells but no Choice cell.
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.FuelStintDurationRef);
        // Unlike the rows above, the Ref and Manual cells of fuel stint duration are built with
        // the Auto style.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, 140, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.FuelStintDurationAuto);
        // This is the Auto column of the duration row.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, 210, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.FuelStintDurationManual);
        // The Manual column of this row is filled with CreateFieldAuto, so it shows blue
        // computed-style text rather than the Manual style.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, 280, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        // The unit label reads "time", like the Car Lap Time row.
        label = CreateLabel(customViewsProxy, "time", 347, startY, 35, rowY);
        customView.AddDisplayLabelInformation(label);

        // The Pit Stop Fuel row is at y 90.
        label = CreateLabel(customViewsProxy, "Pit Stop Fuel", 10, startY = startY + rowY, 125, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.FuelPitStopRef);
        // The Ref pit stop value uses the LorroRix parameter style, like the Car Lap Time and Fuel
        // Stint Lap Count Refs.
        cF = CreateFieldParamLorroRix(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 140, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.FuelPitStopAuto);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 210, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.FuelPitStopManual);
        // The manual fuel pit stop value is drawn in the Manual style.
        cF = CreateFieldManual(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 280, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        // Pit stop values are labelled in seconds with "(s)".
        label = CreateLabel(customViewsProxy, "(s)", 347, startY, 35, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.FuelPitStopChoice);
        // This combobox selects among FuelPitStopRef, FuelPitStopAuto and FuelPitStopManual.
        cF = CreateFieldChoice(customViewsProxy, ISeViewItemTypeEnum.Combobox, fieldId, 385, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        // The second separator is at y 108 and closes the fuel block.
        label = CreateLabel(customViewsProxy, "--------------------------------------------------------------------------", 10, startY = startY + rowY, 440, rowY);
        customView.AddDisplayLabelInformation(label);

        //Tyres
        label = CreateLabel(customViewsProxy, "Tyres Stints Count", 10, startY = startY + rowY, 125, rowY);
        // The Tyres Stints Count row is at y 126.
        customView.AddDisplayLabelInformation(label);

        // This id is the Event-level field from the Global block. No CarSession
        // TyresStintsCountRef exists.
        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TyresStintsCountRef);
        // TyresStintsCountRef is an EngineProject-level parameter, so it gets the global-parameter
        // style. The same applies to TyresChangeTimeRef below.
        cF = CreateFieldGlobalParam(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 140, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TyresStintsCountAuto);
        // The tyre stint count's Auto cell is a CarSession field.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 210, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TyresStintsCountManual);
        // The Manual stint count is drawn in the Manual style at x 280.
        cF = CreateFieldManual(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 280, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        // The "stints" unit label is specific to this row.
        label = CreateLabel(customViewsProxy, "stints", 347, startY, 35, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TyresStintsCountChoice);
        // The stint count choice is a three-way combobox whose Default refers to the event-level
        // count.
        cF = CreateFieldChoice(customViewsProxy, ISeViewItemTypeEnum.Combobox, fieldId, 385, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        // The Tyres Stint Lap Count row is at y 144 and has no Choice cell, matching the absence
        // of a choice field.
        label = CreateLabel(customViewsProxy, "Tyres Stint Lap Count", 10, startY = startY + rowY, 125, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TyresStintLapCountRef);
        // The Ref cell of this row uses the Auto style, not the parameter style.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 140, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TyresStintLapCountAuto);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 210, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TyresStintLapCountManual);
        // The Manual column of this row is also built with CreateFieldAuto, so all three cells of
        // the row look alike.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 280, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        label = CreateLabel(customViewsProxy, "laps", 347, startY, 35, rowY);
        customView.AddDisplayLabelInformation(label);

        // The Tyres Change Time row is at y 162.
        label = CreateLabel(customViewsProxy, "Tyres Change Time", 10, startY = startY + rowY, 125, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TyresChangeTimeRef);
        // This is the Event-level TyresChangeTimeRef, shown in the global-parameter style.
        cF = CreateFieldGlobalParam(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 140, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TyresChangeTimeAuto);
        // The computed tyre change time is a CarSession Number with two decimals.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 210, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TyresChangeTimeManual);
        // Only the Manual cell of this row uses the Manual style.
        cF = CreateFieldManual(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 280, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        label = CreateLabel(customViewsProxy, "(s)", 347, startY, 35, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TyresChangeTimeChoice);
        // The combobox for tyre change time sits at x 385, like every Choice cell in this view.
        cF = CreateFieldChoice(customViewsProxy, ISeViewItemTypeEnum.Combobox, fieldId, 385, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        // The Pitstop Fuel + Tyres row is at y 180 and has no Choice cell.
        label = CreateLabel(customViewsProxy, "Pitstop Fuel + Tyres", 10, startY = startY + rowY, 125, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TyresPitStopRef);
        // All three value cells of this row, Ref included, use the Auto style.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 140, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TyresPitStopAuto);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 210, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TyresPitStopManual);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 280, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        label = CreateLabel(customViewsProxy, "(s)", 347, startY, 35, rowY);
        customView.AddDisplayLabelInformation(label);

        // The third separator is at y 198.
        label = CreateLabel(customViewsProxy, "--------------------------------------------------------------------------", 10, startY = startY + rowY, 440, rowY);
        customView.AddDisplayLabelInformation(label);

        // The Last Stint Lap Count row is at y 216.
        label = CreateLabel(customViewsProxy, "Last Stint Lap Count", 10, startY = startY + rowY, 125, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.LastStintLapCount);
        // The last-stint rows fill only the Auto column at x 210.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 210, startY, colX2, rowY);
        // Only the Auto cell is placed, which leaves the Default, Manual and Choice positions of
        // this row empty.
        customView.AddDisplayFieldInformation(cF);

        label = CreateLabel(customViewsProxy, "laps", 347, startY, 35, rowY);
        customView.AddDisplayLabelInformation(label);

        // The Last Stint Duration row is at y 234 and also fills only the Auto column.
        label = CreateLabel(customViewsProxy, "Last Stint Duration", 10, startY = startY + rowY, 125, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.LastStintDuration);
        // LastStintDuration is a Timespan field, so the cell uses the Timespan item type.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, 210, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        label = CreateLabel(customViewsProxy, "(s)", 347, startY, 35, rowY);
        customView.AddDisplayLabelInformation(label);

        // The Last Pit Stop row is at y 252 and is the last full four-column row.
        label = CreateLabel(customViewsProxy, "Last Pit Stop", 10, startY = startY + rowY, 125, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.LastPitStopRef);
        // The Ref is drawn in the LorroRix parameter style, like FuelPitStopRef.
        cF = CreateFieldParamLorroRix(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 140, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.LastPitStopAuto);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 210, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.LastPitStopManual);
        // The manual last pit stop is drawn in the Manual style.
        cF = CreateFieldManual(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 280, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        label = CreateLabel(customViewsProxy, "(s)", 347, startY, 35, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.LastPitStopChoice);
        // The last pit stop choice switches between its Ref, Auto and Manual values.
        cF = CreateFieldChoice(customViewsProxy, ISeViewItemTypeEnum.Combobox, fieldId, 385, startY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        label = CreateLabel(customViewsProxy, "--------------------------------------------------------------------------", 10, startY = startY + rowY, 440, rowY);
        // The fourth separator is at y 270 and closes the table part of the view.
        customView.AddDisplayLabelInformation(label);

        // The section header is at y 288, at x 95 with a width of 180.
        label = CreateLabel(customViewsProxy, "- Computed Remaining Stints -", 95, startY = startY + rowY, 180, rowY);
        customView.AddDisplayLabelInformation(label);

        #region Sequence

        // The Sequence label is at y 306 and is 50 px wide, ending at x 60 before its cell at 70.
        label = CreateLabel(customViewsProxy, "Sequence", 10, startY = startY + rowY, colX1 - 50, rowY);
        customView.AddDisplayLabelInformation(label);
        // Sequence is a String field, shown as StringSingle.
        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Sequence);
        // The Sequence, Laps and Duration rows are 200 px wide starting at x 70, so they end at x
        // 270. That is left of the End Lap block at x 285.
        cF = CreateFieldParamLabel(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId, 70, startY, 200, rowY);
        customView.AddDisplayFieldInformation(cF);

        label = CreateLabel(customViewsProxy, "Laps", 10, startY = startY + rowY, colX1 - 50, rowY);
        // The Laps label is at y 324.
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.LapsSummary);
        // The laps summary uses the Auto style, unlike the parameter-label style of Sequence above
        // it.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId, 70, startY, 200, rowY);
        customView.AddDisplayFieldInformation(cF);

        label = CreateLabel(customViewsProxy, "Duration", 10, startY = startY + rowY, colX1 - 50, rowY);
        // The Duration label is at y 342.
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.DurationSummary);
        // The duration summary is the third and last row of the left block.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId, 70, startY, 200, rowY);
        customView.AddDisplayFieldInformation(cF);

        // This moves back three rows so that the End Lap block starts level with Sequence. For
        // example, if Duration is at S, startY becomes S - 54, and End Lap, End Race Time and
        // Slack Time land at S - 36, S - 18 and S, beside Sequence, Laps and Duration.
        startY -= 3 * rowY;
        #endregion

        #region End Lap

        // With startY at 288, End Lap lands at 306. Its 80 px label runs from x 285 to 365, just
        // before the value at 370.
        label = CreateLabel(customViewsProxy, "End Lap", 285, startY = startY + rowY, colX1 - 20, rowY);
        customView.AddDisplayLabelInformation(label);

        // EndLapCount is a Number field, so the cell is Numeric.
        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.EndLapCount);
        // The three value widths differ (50, 80, 70) to fit a lap count, an HH:mm:ss.fff time and
        // an mm:ss.fff time.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, 370, startY, 50, rowY);
        // The end lap count cell is at (370, 306).
        customView.AddDisplayFieldInformation(cF);

        // End Race Time is at y 324, level with the Laps row.
        label = CreateLabel(customViewsProxy, "End Race Time", 285, startY = startY + rowY, colX1 - 20, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.EndTime);
        // The EndTime cell is 80 px wide to fit its HH:mm:ss.fff value.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, 370, startY, 80, rowY);
        customView.AddDisplayFieldInformation(cF);

        // Slack Time is at y 342, level with the Duration row.
        label = CreateLabel(customViewsProxy, "Slack Time", 285, startY = startY + rowY, colX1 - 20, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.SlackTime);
        // The Slack Time cell is 70 px wide for its mm:ss.fff value.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, 370, startY, 70, rowY);
        customView.AddDisplayFieldInformation(cF);
        #endregion
        // The view is returned once the End Lap block is complete.
        return customView;
    }

    /// <summary>
    /// Creates a custom view dedicated to Zenvetor,  instance of <see cref="ISeCustomViewsProxy"/>.
    /// </summary>
    /// <param name="eventId">event id that corresponds to the current session.</param>
    /// <param name="customViewsProxy">instance of <see cref="ISeCustomViewsProxy"/> containing the list of custom view used in this session.</param>
    /// <returns>a valid instance of custom view.</returns>
    public static ISeCustomView CreateViewDriverAnalysis(long eventId, ISeCustomViewsProxy customViewsProxy)
    {
        // Columns start at c1 to c5. Every column resets startY to rowY before its header, so all
        // four driver rows line up at y 36, 54, 72 and 90.
        const int rowY = 18;
        // colX2 = 60 is the base cell width. The variants colX2 + 5, + 10, + 20, + 70 and - 30
        // size the individual columns.
        const int colX2 = 60;
        const int c1 = 0;
        const int c2 = 100;
        const int c3 = 160;
        const int c4 = 230;
        const int c5 = 370;
        // The first row, at y 18, holds the lower header line. Driver rows follow at 36 to 90.
        int startY = 0;

        //Instantiate custom view.
        var customView = customViewsProxy.CreateObject();
        customView.EventId = eventId;
        customView.Name = CustomViewNames.DriverAnalysis;

        //Driver's Name
        ISeDisplayLabelInformation label = CreateLabel(customViewsProxy, "Driver", c1 + 10, startY = startY + rowY, 100, rowY);
        // The Driver header is at y 18, level with the "Pace" header of the next column.
        customView.AddDisplayLabelInformation(label);

        long fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver1Name);
        // Each name cell advances startY itself, so the four names fall at 36, 54, 72 and 90.
        ISeDisplayFieldInformation cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId, c1 + 10, startY = startY + rowY, 100, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver2Name);
        // Driver 2's name is placed at y 54.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId, c1 + 10, startY = startY + rowY, 100, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver3Name);
        // Driver 3's name is placed at y 72.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId, c1 + 10, startY = startY + rowY, 100, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver4Name);
        // After Driver 4's name at y 90, startY is 90, and the next column resets it.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId, c1 + 10, startY = startY + rowY, 100, rowY);
        customView.AddDisplayFieldInformation(cF);

        // The top header line sits at a fixed y of 2, and the second header line at rowY (18),
        // above the first data row at 36.
        label = CreateLabel(customViewsProxy, "Computed", c2 + 10, 2, colX2, rowY);
        // "Computed" is the upper header line above "Pace" at x 110.
        customView.AddDisplayLabelInformation(label);

        // startY is reset rather than advanced, so this column starts level with the Driver
        // header.
        label = CreateLabel(customViewsProxy, "Pace", c2 + 10, startY = rowY, colX2, rowY);
        // The "Pace" header is the lower header line of the computed column.
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver1PaceAuto);
        // Computed paces go in 60 px cells at x 110.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, c2 + 10, startY = startY + rowY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver2PaceAuto);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, c2 + 10, startY = startY + rowY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver3PaceAuto);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, c2 + 10, startY = startY + rowY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver4PaceAuto);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, c2 + 10, startY = startY + rowY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        // The laps column header starts at x 170 and is 70 px wide.
        label = CreateLabel(customViewsProxy, "Laps", c3 + 10, 2, colX2 + 10, rowY);
        customView.AddDisplayLabelInformation(label);

        // startY is reset again, so "Valid/Total" sits at y 18 under "Laps".
        label = CreateLabel(customViewsProxy, "Valid/Total", c3 + 10, startY = rowY, colX2 + 10, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver1Laps);
        // Driver lap strings are StringSingle cells 70 px wide at x 170.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId, c3 + 10, startY = startY + rowY, colX2 + 10, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver2Laps);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId, c3 + 10, startY = startY + rowY, colX2 + 10, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver3Laps);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId, c3 + 10, startY = startY + rowY, colX2 + 10, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver4Laps);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId, c3 + 10, startY = startY + rowY, colX2 + 10, rowY);
        customView.AddDisplayFieldInformation(cF);

        // "Manual" is the upper header line of the manual pace column at x 240.
        label = CreateLabel(customViewsProxy, manualComboboxValue, c4 + 10, 2, colX2, rowY);
        customView.AddDisplayLabelInformation(label);

        // This "Pace" header starts the manual column at y 18.
        label = CreateLabel(customViewsProxy, "Pace", c4 + 10, startY = rowY, colX2, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver1PaceManual);
        // Manual paces use the Manual style at x 240, one row per driver.
        cF = CreateFieldManual(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, c4 + 10, startY = startY + rowY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver2PaceManual);
        cF = CreateFieldManual(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, c4 + 10, startY = startY + rowY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver3PaceManual);
        cF = CreateFieldManual(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, c4 + 10, startY = startY + rowY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver4PaceManual);
        cF = CreateFieldManual(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, c4 + 10, startY = startY + rowY, colX2, rowY);
        customView.AddDisplayFieldInformation(cF);

        // After the fourth manual row startY is 90. Subtracting 4 * rowY brings it back to 18, so
        // the Choice header aligns with the Pace header and its rows with 36 to 90.
        label = CreateLabel(customViewsProxy, "Choice", c4 + 80, startY = startY - 4 * rowY, colX2 + 20, rowY);
        // The Choice header is 80 px wide at x 310, to the right of the manual pace column that
        // ends at 300.
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver1PaceChoice);
        // Choice comboboxes are 65 px wide at x 310, on the rows at 36 to 90.
        cF = CreateFieldChoice(customViewsProxy, ISeViewItemTypeEnum.Combobox, fieldId, c4 + 80, startY = startY + rowY, colX2 + 5, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver2PaceChoice);
        cF = CreateFieldChoice(customViewsProxy, ISeViewItemTypeEnum.Combobox, fieldId, c4 + 80, startY = startY + rowY, colX2 + 5, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver3PaceChoice);
        cF = CreateFieldChoice(customViewsProxy, ISeViewItemTypeEnum.Combobox, fieldId, c4 + 80, startY = startY + rowY, colX2 + 5, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver4PaceChoice);
        cF = CreateFieldChoice(customViewsProxy, ISeViewItemTypeEnum.Combobox, fieldId, c4 + 80, startY = startY + rowY, colX2 + 5, rowY);
        customView.AddDisplayFieldInformation(cF);

        // The separator lands at y 108, one row below the fourth driver.
        label = CreateLabel(customViewsProxy, "-------------------------------------------------------------", 10, startY = startY + rowY, c5, rowY);
        // The separator is 370 px wide (c5) and spans all the columns of the pace table.
        customView.AddDisplayLabelInformation(label);

        //Driver
        label = CreateLabel(customViewsProxy, "Driver", c1 + 10, startY = startY + 2 * rowY, 100, rowY);
        // The second table's Driver header lands at 108 + 36 = 144, leaving one empty row below
        // the separator.
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver1Name);
        // The second table repeats the same four name fields, at y 162, 180, 198 and 216.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId, c1 + 10, startY = startY + rowY, 100, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver2Name);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId, c1 + 10, startY = startY + rowY, 100, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver3Name);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId, c1 + 10, startY = startY + rowY, 100, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver4Name);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.StringSingle, fieldId, c1 + 10, startY = startY + rowY, 100, rowY);
        customView.AddDisplayFieldInformation(cF);

        // Offsets are relative to the last name row, 216. Here 216 - 90 + 2 gives 128, and the "+
        // 18" and "+ 36" lines below give 144 and 162. The first value row therefore lines up with
        // Driver1Name.
        label = CreateLabel(customViewsProxy, "Actual", c2 + 10, startY - 5 * rowY + 2, colX2 + 5, rowY);
        // "Actual" is at x 110 and y 128, above "Driving" at 144.
        customView.AddDisplayLabelInformation(label);

        label = CreateLabel(customViewsProxy, "Driving", c2 + 10, startY - 5 * rowY + 18, colX2 + 5, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.ActualDriveTime1);
        // The first actual drive time cell is at y 216 - 90 + 36 = 162, level with Driver1Name.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, c2 + 10, startY - 5 * rowY + 36, colX2 + 5, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.ActualDriveTime2);
        // The multiplier drops by one per driver, so rows fall at 162, 180, 198 and 216, matching
        // the names.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, c2 + 10, startY - 4 * rowY + 36, colX2 + 5, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.ActualDriveTime3);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, c2 + 10, startY - 3 * rowY + 36, colX2 + 5, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.ActualDriveTime4);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, c2 + 10, startY - 2 * rowY + 36, colX2 + 5, rowY);
        customView.AddDisplayFieldInformation(cF);

        // The Total column starts at c3 + 15 = 175, 5 px further right than the laps column of the
        // first table.
        label = CreateLabel(customViewsProxy, "Total", c3 + 15, startY - 5 * rowY + 2, colX2 + 5, rowY);
        customView.AddDisplayLabelInformation(label);

        label = CreateLabel(customViewsProxy, "Driving", c3 + 15, startY - 5 * rowY + 18, colX2 + 5, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TotalDriveTime1);
        // Total drive times use the same y offsets as the actual ones, so each total sits beside
        // that driver's actual time.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, c3 + 15, startY - 5 * rowY + 36, colX2 + 5, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TotalDriveTime2);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, c3 + 15, startY - 4 * rowY + 36, colX2 + 5, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TotalDriveTime3);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, c3 + 15, startY - 3 * rowY + 36, colX2 + 5, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TotalDriveTime4);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Timespan, fieldId, c3 + 15, startY - 2 * rowY + 36, colX2 + 5, rowY);
        customView.AddDisplayFieldInformation(cF);

        // The header is 130 px wide so that it spans both the Auto (x 240) and Manual (x 270)
        // sub-columns.
        label = CreateLabel(customViewsProxy, "Consecutive Stints", c4 + 10, startY - 5 * rowY, colX2 + 70, rowY);
        customView.AddDisplayLabelInformation(label);

        // The "Auto" sub-header is at (240, 144), under "Consecutive Stints" at y 126.
        label = CreateLabel(customViewsProxy, autoComboboxValue, c4 + 10, startY - 5 * rowY + 18, colX2 + 5, rowY);
        customView.AddDisplayLabelInformation(label);

        // The "Manual" sub-header is at x 270, 30 px right of "Auto".
        label = CreateLabel(customViewsProxy, manualComboboxValue, c4 + 40, startY - 5 * rowY + 18, colX2 + 5, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver1StintsAuto);
        // Stint counts are 30 px wide (colX2 - 30) so that Auto at 240 and Manual at 270 fit side
        // by side before Choice at 310.
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, c4 + 10, startY - 5 * rowY + 36, colX2 - 30, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver2StintsAuto);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, c4 + 10, startY - 4 * rowY + 36, colX2 - 30, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver3StintsAuto);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, c4 + 10, startY - 3 * rowY + 36, colX2 - 30, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver4StintsAuto);
        cF = CreateFieldAuto(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, c4 + 10, startY - 2 * rowY + 36, colX2 - 30, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver1StintsManual);
        // Manual stint counts are at x 270 in the Manual style, 30 px wide, with the same y
        // offsets as the Auto counts.
        cF = CreateFieldManual(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, c4 + 40, startY - 5 * rowY + 36, colX2 - 30, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver2StintsManual);
        cF = CreateFieldManual(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, c4 + 40, startY - 4 * rowY + 36, colX2 - 30, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver3StintsManual);
        cF = CreateFieldManual(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, c4 + 40, startY - 3 * rowY + 36, colX2 - 30, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver4StintsManual);
        cF = CreateFieldManual(customViewsProxy, ISeViewItemTypeEnum.Numeric, fieldId, c4 + 40, startY - 2 * rowY + 36, colX2 - 30, rowY);
        customView.AddDisplayFieldInformation(cF);

        // This Choice header is at (310, 144), the same x as the pace Choice column above.
        label = CreateLabel(customViewsProxy, "Choice", c4 + 80, startY - 5 * rowY + 18, colX2 + 20, rowY);
        customView.AddDisplayLabelInformation(label);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver1StintsChoice);
        // Stint choice comboboxes are 65 px wide at x 310, on the rows at 162 to 216.
        cF = CreateFieldChoice(customViewsProxy, ISeViewItemTypeEnum.Combobox, fieldId, c4 + 80, startY - 5 * rowY + 36, colX2 + 5, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver2StintsChoice);
        cF = CreateFieldChoice(customViewsProxy, ISeViewItemTypeEnum.Combobox, fieldId, c4 + 80, startY - 4 * rowY + 36, colX2 + 5, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver3StintsChoice);
        cF = CreateFieldChoice(customViewsProxy, ISeViewItemTypeEnum.Combobox, fieldId, c4 + 80, startY - 3 * rowY + 36, colX2 + 5, rowY);
        customView.AddDisplayFieldInformation(cF);

        fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.Driver4StintsChoice);
        cF = CreateFieldChoice(customViewsProxy, ISeViewItemTypeEnum.Combobox, fieldId, c4 + 80, startY - 2 * rowY + 36, colX2 + 5, rowY);
        customView.AddDisplayFieldInformation(cF);
        // The view holds two tables, the pace table above the separator and the drive time and
        // stint table below it.
        return customView;
    }


    /// <summary>
    /// Creates a custom view dedicated to Zenvetor,  instance of <see cref="ISeCustomViewsProxy"/>.
    /// </summary>
    /// <param name="eventId">event id that corresponds to the current session.</param>
    /// <param name="customViewsProxy">instance of <see cref="ISeCustomViewsProxy"/> containing the list of custom view used in this session.</param>
    /// <returns>a valid instance of custom view.</returns>
    public static ISeCustomView CreateViewTyresAnalysis(long eventId, ISeCustomViewsProxy customViewsProxy)
    {
        //Instantiate custom view.
        var customView = customViewsProxy.CreateObject();
        // Only the event id and name are set on this view, along with a single field cell. It has
        // no labels.
        customView.EventId = eventId;
        customView.Name = CustomViewNames.TyresAnalysis;

        // TyresDegradation is a String field, shown with the StringMulti item type so it can span
        // several lines.
        long fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TyresDegradation);
        // A single large cell at (10, 10) fills the view. The Track view uses the same layout with
        // a taller 350 px cell.
        ISeDisplayFieldInformation cF = CreateFieldParamLabel(customViewsProxy, ISeViewItemTypeEnum.StringMulti, fieldId, 10, 10, 200, 200);
        // The cell is 200 by 200 px and is drawn in the parameter-label style.
        customView.AddDisplayFieldInformation(cF);

        return customView;
    }
    /// <summary>
    /// Creates a custom view dedicated to Zenvetor,  instance of <see cref="ISeCustomViewsProxy"/>.
    /// </summary>
    /// <param name="eventId">event id that corresponds to the current session.</param>
    /// <param name="customViewsProxy">instance of <see cref="ISeCustomViewsProxy"/> containing the list of custom view used in this session.</param>
    /// <returns>a valid instance of custom view.</returns>
    public static ISeCustomView CreateViewTrackAnalysis(long eventId, ISeCustomViewsProxy customViewsProxy)
    {
        //Instantiate custom view.
        var customView = customViewsProxy.CreateObject();
        // This view is set up the same way as Tyres Analysis, under its own CustomViewNames entry.
        customView.EventId = eventId;
        customView.Name = CustomViewNames.TrackAnalysis;

        // TrackEvolution is a String field, shown as StringMulti like TyresDegradation.
        long fieldId = ManagerCustomFields.GetCustomFieldId(CustomFieldNames.TrackEvolution);
        ISeDisplayFieldInformation cF = CreateFieldParamLabel(customViewsProxy, ISeViewItemTypeEnum.StringMulti, fieldId, 10, 10, 200, 350);
        customView.AddDisplayFieldInformation(cF);

        return customView;
    }
    /// <summary>
    /// Builds a static text label. All labels share font and colours and differ only in position,
    /// size and text. Callers pass rowY (18) for the height, which overrides the default of 22.
    /// </summary>
    private static ISeDisplayLabelInformation CreateLabel(ISeCustomViewsProxy customViewsProxy,
        string text = "Label", int x = 0, int y = 0, int width = 100, int height = 22)
    {
        // A new label object is created through the proxy on every call, so each row gets its own
        // object.
        var labelInformation = customViewsProxy.CreateDisplayLabelInformation();

        labelInformation.LocationX = x;
        labelInformation.LocationY = y;
        labelInformation.Width = width;
        labelInformation.Height = height;

        // Common settings
        labelInformation.BackColorArgb = "#FF161616";
        // Labels use the same grey text colour as CreateFieldParam and CreateFieldParamLabel,
        // which makes those cells look like static text.
        labelInformation.ForeColorArgb = "#FFCACACA";
        labelInformation.FontFamilyName = "Consolas";
        labelInformation.FontSize = 11;
        // Every label and every field cell uses Consolas at size 11 in italic.
        labelInformation.FontStyle = ISeFontStyleEnum.Italic;
        labelInformation.FontStretch = ISeFontStretchEnum.Normal;
        labelInformation.FontWeight = ISeFontWeightEnum.Normal;
        // ZOrder and TabOrder are 1 for every label and field, so neither sets an order between
        // items.
        labelInformation.ZOrder = 1;
        labelInformation.TabOrder = 1;

        // The text is shown as given. Labels built from the combobox constants reuse the
        // choice-list strings.
        labelInformation.LabelText = text;

        return labelInformation;
    }

    /// <summary>
    /// CreateFieldAuto, CreateFieldManual, CreateFieldParam, CreateFieldParamLabel,
    /// CreateFieldParamLorroRix, CreateFieldGlobalParam and CreateFieldChoice differ only in
    /// BackColorArgb and ForeColorArgb. The style tells the user whether a cell is computed,
    /// entered by hand, a parameter or a choice.
    /// </summary>
    private static ISeDisplayFieldInformation CreateFieldAuto(ISeCustomViewsProxy customViewsProxy,
        ISeViewItemTypeEnum itemType, long fieldId = default,
        int x = 0, int y = 0, int width = 100, int height = 22, int FontSize = 11)
    {
        // A fresh display-field object is created on every call. It refers to its data only
        // through CustomFieldId.
        var displayItemInformation = customViewsProxy.CreateDisplayFieldInformation();

        displayItemInformation.LocationX = x;
        displayItemInformation.LocationY = y;
        displayItemInformation.Width = width;
        displayItemInformation.Height = height;

        // Common settings
        displayItemInformation.BackColorArgb = "#FF161616";
        // This blue text on the dark background is the computed-value style used throughout the
        // views.
        displayItemInformation.ForeColorArgb = "#FF0090CE";
        displayItemInformation.FontFamilyName = "Consolas";
        // No caller passes FontSize, so every cell uses 11, the same size as the labels.
        displayItemInformation.FontSize = FontSize;
        displayItemInformation.FontStyle = ISeFontStyleEnum.Italic;
        displayItemInformation.FontStretch = ISeFontStretchEnum.Normal;
        displayItemInformation.FontWeight = ISeFontWeightEnum.Normal;
        displayItemInformation.ZOrder = 1;
        displayItemInformation.TabOrder = 1;

        // The id comes from ManagerCustomFields.GetCustomFieldId. This method does not check that
        // it refers to an existing field.
        displayItemInformation.CustomFieldId = fieldId;
        // The item type is taken as passed. It is not checked against the value type the field was
        // created with.
        displayItemInformation.ViewItemType = itemType;

        return displayItemInformation;
    }

    /// <summary>
    /// Builds a cell in the same way as CreateFieldAuto, but with white text on the shared dark
    /// background. It is used for the Manual column cells.
    /// </summary>
    private static ISeDisplayFieldInformation CreateFieldManual(ISeCustomViewsProxy customViewsProxy, 
        ISeViewItemTypeEnum itemType, long fieldId = default,
        int x = 0, int y = 0, int width = 100, int height = 22, int FontSize = 11)
    {
        var displayItemInformation = customViewsProxy.CreateDisplayFieldInformation();

        displayItemInformation.LocationX = x;
        displayItemInformation.LocationY = y;
        displayItemInformation.Width = width;
        displayItemInformation.Height = height;

        // Common settings
        displayItemInformation.BackColorArgb = "#FF161616";
        // The white foreground is the only setting that differs from CreateFieldAuto.
        displayItemInformation.ForeColorArgb = "#FFFFFFFF";
        displayItemInformation.FontFamilyName = "Consolas";
        displayItemInformation.FontSize = FontSize;
        displayItemInformation.FontStyle = ISeFontStyleEnum.Italic;
        displayItemInformation.FontStretch = ISeFontStretchEnum.Normal;
        displayItemInformation.FontWeight = ISeFontWeightEnum.Normal;
        displayItemInformation.ZOrder = 1;
        displayItemInformation.TabOrder = 1;

        displayItemInformation.CustomFieldId = fieldId;
        displayItemInformation.ViewItemType = itemType;

        return displayItemInformation;
    }
    /// <summary>
    /// Builds a cell with grey text on the dark background, the same colours used by CreateLabel
    /// and CreateFieldParamLabel.
    /// </summary>
    private static ISeDisplayFieldInformation CreateFieldParam(ISeCustomViewsProxy customViewsProxy, 
        ISeViewItemTypeEnum itemType, long fieldId = default,
        int x = 0, int y = 0, int width = 100, int height = 22, int FontSize = 11)
    {
        var displayItemInformation = customViewsProxy.CreateDisplayFieldInformation();

        displayItemInformation.LocationX = x;
        displayItemInformation.LocationY = y;
        displayItemInformation.Width = width;
        displayItemInformation.Height = height;

        // Common settings
        displayItemInformation.BackColorArgb = "#FF161616";
        // Because it shares the label colours, such a cell reads like static text.
        displayItemInformation.ForeColorArgb = "#FFCACACA";
        displayItemInformation.FontFamilyName = "Consolas";
        displayItemInformation.FontSize = FontSize;
        displayItemInformation.FontStyle = ISeFontStyleEnum.Italic;
        displayItemInformation.FontStretch = ISeFontStretchEnum.Normal;
        displayItemInformation.FontWeight = ISeFontWeightEnum.Normal;
        displayItemInformation.ZOrder = 1;
        displayItemInformation.TabOrder = 1;

        displayItemInformation.CustomFieldId = fieldId;
        displayItemInformation.ViewItemType = itemType;

        return displayItemInformation;
    }

    /// <summary>
    /// Builds a cell with the label colours. It is used for Sequence and for the multi-line
    /// TyresDegradation and TrackEvolution texts.
    /// </summary>
    private static ISeDisplayFieldInformation CreateFieldParamLabel(ISeCustomViewsProxy customViewsProxy, 
        ISeViewItemTypeEnum itemType, long fieldId = default,
        int x = 0, int y = 0, int width = 100, int height = 22, int FontSize = 11)
    {
        var displayItemInformation = customViewsProxy.CreateDisplayFieldInformation();

        displayItemInformation.LocationX = x;
        displayItemInformation.LocationY = y;
        displayItemInformation.Width = width;
        displayItemInformation.Height = height;

        // Common settings
        displayItemInformation.BackColorArgb = "#FF161616";
        // Grey on the shared dark background, the same as CreateLabel.
        displayItemInformation.ForeColorArgb = "#FFCACACA";
        displayItemInformation.FontFamilyName = "Consolas";
        displayItemInformation.FontSize = FontSize;
        displayItemInformation.FontStyle = ISeFontStyleEnum.Italic; 
        displayItemInformation.FontStretch = ISeFontStretchEnum.Normal;
        displayItemInformation.FontWeight = ISeFontWeightEnum.Normal; 
        displayItemInformation.ZOrder = 1;
        displayItemInformation.TabOrder = 1;

        displayItemInformation.CustomFieldId = fieldId;
        displayItemInformation.ViewItemType = itemType;

        return displayItemInformation;
    }

    /// <summary>
    /// Builds a cell whose own background, unlike the other field styles, sets it apart, with white
    /// text. It is used for the Race Duration, Lap Count and Type rows and for several Car Analysis
    /// Ref cells.
    /// </summary>
    private static ISeDisplayFieldInformation CreateFieldParamLorroRix(ISeCustomViewsProxy customViewsProxy,
        ISeViewItemTypeEnum itemType, long fieldId = default,
        int x = 0, int y = 0, int width = 100, int height = 22, int FontSize = 11)
    {
        var displayItemInformation = customViewsProxy.CreateDisplayFieldInformation();

        displayItemInformation.LocationX = x;
        displayItemInformation.LocationY = y;
        displayItemInformation.Width = width;
        displayItemInformation.Height = height;

        // Common settings
        displayItemInformation.BackColorArgb = "#FF1E7900";
        displayItemInformation.ForeColorArgb = "#FFFFFFFF";
        displayItemInformation.FontFamilyName = "Consolas";
        displayItemInformation.FontSize = FontSize;
        displayItemInformation.FontStyle = ISeFontStyleEnum.Italic;
        displayItemInformation.FontStretch = ISeFontStretchEnum.Normal;
        displayItemInformation.FontWeight = ISeFontWeightEnum.Normal;
        displayItemInformation.ZOrder = 1;
        displayItemInformation.TabOrder = 1;

        displayItemInformation.CustomFieldId = fieldId;
        displayItemInformation.ViewItemType = itemType;

        return displayItemInformation;
    }

    /// <summary>
    /// Builds a cell with its own background and white text. It is used for the event-level
    /// parameters: LapsForTimeWindow, DeltaOfLapTimeRef, WeightEffect, TyresStintsCountRef and
    /// TyresChangeTimeRef.
    /// </summary>
    private static ISeDisplayFieldInformation CreateFieldGlobalParam(ISeCustomViewsProxy customViewsProxy,
        ISeViewItemTypeEnum itemType, long fieldId = default,
        int x = 0, int y = 0, int width = 100, int height = 22, int FontSize = 11)
    {
        var displayItemInformation = customViewsProxy.CreateDisplayFieldInformation();

        displayItemInformation.LocationX = x;
        displayItemInformation.LocationY = y;
        displayItemInformation.Width = width;
        displayItemInformation.Height = height;

        // Common settings
        displayItemInformation.BackColorArgb = "#FFFF6B6B";
        displayItemInformation.ForeColorArgb = "#FFFFFFFF";
        displayItemInformation.FontFamilyName = "Consolas";
        displayItemInformation.FontSize = FontSize;
        displayItemInformation.FontStyle = ISeFontStyleEnum.Italic;
        displayItemInformation.FontStretch = ISeFontStretchEnum.Normal;
        displayItemInformation.FontWeight = ISeFontWeightEnum.Normal;
        displayItemInformation.ZOrder = 1;
        displayItemInformation.TabOrder = 1;

        displayItemInformation.CustomFieldId = fieldId;
        displayItemInformation.ViewItemType = itemType;

        return displayItemInformation;
    }

    /// <summary>
    /// Builds every Combobox cell in Car Analysis and Driver Analysis, with white text on a
    /// background of its own.
    /// </summary>
    private static ISeDisplayFieldInformation CreateFieldChoice(ISeCustomViewsProxy customViewsProxy,
        ISeViewItemTypeEnum itemType, long fieldId = default,
        int x = 0, int y = 0, int width = 100, int height = 22, int FontSize = 11)
    {
        var displayItemInformation = customViewsProxy.CreateDisplayFieldInformation();

        displayItemInformation.LocationX = x;
        displayItemInformation.LocationY = y;
        displayItemInformation.Width = width;
        displayItemInformation.Height = height;

        // Common settings
        displayItemInformation.BackColorArgb = "#FF5D5D5D";
        displayItemInformation.ForeColorArgb = "#FFFFFFFF";
        displayItemInformation.FontFamilyName = "Consolas";
        displayItemInformation.FontSize = FontSize;
        displayItemInformation.FontStyle = ISeFontStyleEnum.Italic;
        displayItemInformation.FontStretch = ISeFontStretchEnum.Normal;
        displayItemInformation.FontWeight = ISeFontWeightEnum.Normal;
        displayItemInformation.ZOrder = 1;
        displayItemInformation.TabOrder = 1;

        displayItemInformation.CustomFieldId = fieldId;
        displayItemInformation.ViewItemType = itemType;

        return displayItemInformation;
    }
    #endregion


    /// <summary>
    /// These strings are the names fields are created with and the keys views use to look them up.
    /// Changing a value breaks the match between a field and its views.
    /// </summary>
    public static class CustomFieldNames
    {
        /// <summary>
        /// Each value equals its constant's name, so the stored field name and the code identifier
        /// read the same.
        /// </summary>
        public const string RaceTime = "RaceTime";
        public const string RaceDuration = "RaceDuration";
        public const string RaceLapCount = "RaceLapCount";
        public const string RaceType = "RaceType";
        public const string WinnerCarNumber = "WinnerCarNumber";
        /// <summary>
        /// The stored name has a lowercase "t" in "Racetime", unlike RaceTime, so it must be
        /// matched exactly as written.
        /// </summary>
        public const string WinnerEndRacetime = "WinnerEndRacetime";
        public const string WinnerEndLapCount = "WinnerEndLapCount";

        /// <summary>
        /// These three names belong to the Event-level parameters shown in the lower block of the
        /// Global view.
        /// </summary>
        public const string LapsForTimeWindow = "LapsForTimeWindow";
        public const string DeltaOfLapTimeRef = "DeltaOfLapTimeRef";
        public const string WeightEffect = "WeightEffect";

        /// <summary>
        /// CarNb has a field but no cell in any view built in this class.
        /// </summary>
        public const string CarNb = "CarNb";
        public const string CurrentStintLapCount = "CurrentStintLapCount";
        public const string CurrentStintDuration = "CurrentStintDuration";
        public const string CurrentStintEndLapNumber = "CurrentStintEndLapNumber";
        public const string SlackTime = "SlackTime";

        /// <summary>
        /// Each driver block uses the same seven suffixes. Only the digit, 1 to 4, differs between
        /// blocks.
        /// </summary>
        public const string Driver1Name = "Driver1Name";
        public const string Driver1PaceAuto = "Driver1PaceAuto";
        public const string Driver1PaceManual = "Driver1PaceManual";
        public const string Driver1PaceChoice = "Driver1PaceChoice";
        public const string Driver1Laps = "Driver1Laps";
        public const string ActualDriveTime1 = "ActualDriveTime1";
        public const string TotalDriveTime1 = "TotalDriveTime1";

        public const string Driver2Name = "Driver2Name";
        public const string Driver2PaceAuto = "Driver2PaceAuto";
        public const string Driver2PaceManual = "Driver2PaceManual";
        public const string Driver2PaceChoice = "Driver2PaceChoice";
        public const string Driver2Laps = "Driver2Laps";
        public const string ActualDriveTime2 = "ActualDriveTime2";
        public const string TotalDriveTime2 = "TotalDriveTime2";

        public const string Driver3Name = "Driver3Name";
        public const string Driver3PaceAuto = "Driver3PaceAuto";
        public const string Driver3PaceManual = "Driver3PaceManual";
        public const string Driver3PaceChoice = "Driver3PaceChoice";
        public const string Driver3Laps = "Driver3Laps";
        public const string ActualDriveTime3 = "ActualDriveTime3";
        public const string TotalDriveTime3 = "TotalDriveTime3";

        public const string Driver4Name = "Driver4Name";
        public const string Driver4PaceAuto = "Driver4PaceAuto";
        public const string Driver4PaceManual = "Driver4PaceManual";
        public const string Driver4PaceChoice = "Driver4PaceChoice";
        public const string Driver4Laps = "Driver4Laps";
        public const string ActualDriveTime4 = "ActualDriveTime4";
        public const string TotalDriveTime4 = "TotalDriveTime4";

        /// <summary>
        /// Stint names put the driver digit after "Driver", while the drive time names put it at
        /// the end, as in ActualDriveTime1.
        /// </summary>
        public const string Driver1StintsAuto = "Driver1StintsAuto";
        public const string Driver2StintsAuto = "Driver2StintsAuto";
        public const string Driver3StintsAuto = "Driver3StintsAuto";
        public const string Driver4StintsAuto = "Driver4StintsAuto";

        public const string Driver1StintsManual = "Driver1StintsManual";
        public const string Driver2StintsManual = "Driver2StintsManual";
        public const string Driver3StintsManual = "Driver3StintsManual";
        public const string Driver4StintsManual = "Driver4StintsManual";

        public const string Driver1StintsChoice = "Driver1StintsChoice";
        public const string Driver2StintsChoice = "Driver2StintsChoice";
        public const string Driver3StintsChoice = "Driver3StintsChoice";
        public const string Driver4StintsChoice = "Driver4StintsChoice";

        /// <summary>
        /// CarPosition, like CarNb, is created as a field but not placed in any view here.
        /// </summary>
        public const string CarPosition = "CarPosition";
        public const string EndLapCount = "EndLapCount";
        public const string EndTime = "EndTime";
        public const string Sequence = "Sequence";
        public const string LapsSummary = "LapsSummary";
        public const string DurationSummary = "DurationSummary";

        /// <summary>
        /// The Ref, Auto, Manual and Choice suffixes mark the four fields behind one Car Analysis
        /// row.
        /// </summary>
        public const string LapTimeRef = "LapTimeRef";
        public const string LapTimeAuto = "LapTimeAuto";
        public const string LapTimeManual = "LapTimeManual";
        public const string LapTimeChoice = "LapTimeChoice";

        public const string FuelStintLapCountRef = "FuelStintLapCountRef";
        public const string FuelStintLapCountAuto = "FuelStintLapCountAuto";
        public const string FuelStintLapCountManual = "FuelStintLapCountManual";
        public const string FuelStintLapCountChoice = "FuelStintLapCountChoice";

        public const string FuelStintDurationRef = "FuelStintDurationRef";
        public const string FuelStintDurationAuto = "FuelStintDurationAuto";
        public const string FuelStintDurationManual = "FuelStintDurationManual";

        public const string FuelPitStopRef = "FuelPitStopRef";
        public const string FuelPitStopAuto = "FuelPitStopAuto";
        public const string FuelPitStopManual = "FuelPitStopManual";
        public const string FuelPitStopChoice = "FuelPitStopChoice";

        /// <summary>
        /// TyresStintsCountRef is the only name of this group whose field is created at Event
        /// level.
        /// </summary>
        public const string TyresStintsCountRef = "TyresStintsCountRef";
        public const string TyresStintsCountAuto = "TyresStintsCountAuto";
        public const string TyresStintsCountManual = "TyresStintsCountManual";
        public const string TyresStintsCountChoice = "TyresStintsCountChoice";

        public const string TyresStintLapCountRef = "TyresStintLapCountRef";
        public const string TyresStintLapCountAuto = "TyresStintLapCountAuto";
        public const string TyresStintLapCountManual = "TyresStintLapCountManual";

        public const string TyresChangeTimeRef = "TyresChangeTimeRef";
        public const string TyresChangeTimeAuto = "TyresChangeTimeAuto";
        public const string TyresChangeTimeManual = "TyresChangeTimeManual";
        public const string TyresChangeTimeChoice = "TyresChangeTimeChoice";

        public const string TyresPitStopRef = "TyresPitStopRef";
        public const string TyresPitStopAuto = "TyresPitStopAuto";
        public const string TyresPitStopManual = "TyresPitStopManual";

        public const string LastPitStopRef = "LastPitStopRef";
        public const string LastPitStopAuto = "LastPitStopAuto";
        public const string LastPitStopManual = "LastPitStopManual";
        public const string LastPitStopChoice = "LastPitStopChoice";

        public const string LastStintLapCount = "LastStintLapCount";
        public const string LastStintDuration = "LastStintDuration";

        /// <summary>
        /// This is the only field of the Tyres Analysis view.
        /// </summary>
        public const string TyresDegradation = "TyresDegradation";

        /// <summary>
        /// This is the only field of the Track Analysis view.
        /// </summary>
        public const string TrackEvolution = "TrackEvolution";
    }

    /// <summary>
    /// These are the names stored on the created views. CarAnalysis and the others contain spaces,
    /// so lookups must use the exact text.
    /// </summary>
    public static class CustomViewNames
    {
        /// <summary>
        /// Global is the only view name without a space.
        /// </summary>
        public const string Global = "Global";
        public const string CarAnalysis = "Car Analysis";
        public const string DriverAnalysis = "Driver Analysis";
        public const string TyresAnalysis = "Tyres Analysis";
        public const string TrackAnalysis = "Track Analysis";
    }
}

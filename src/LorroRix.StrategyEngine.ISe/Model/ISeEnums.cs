namespace LorroRix.StrategyEngine.ISe.Model;

public enum ISeSessionTypeEnum { Not_Defined = 0, Practice = 1, Qualification = 2, Race = 3 }

public enum ISeDurationTypeEnum
{
    Not_Defined = 0,
    Distance = 1,
    Duration = 2,
    Both = 4,
}

/// <summary>Where the pit box lies against the timing line, i.e. which lap holds the stop.</summary>
public enum ISePitPositionEnum
{
    /// <summary>Line between pit in and box: the stop is on the out lap.</summary>
    NEITHER_POSITION = 0,
    /// <summary>Box before the line: the stop is on the in lap.</summary>
    PIT_IN = 1,
    /// <summary>Line before the pit lane: the whole pit lane is in one lap.</summary>
    PIT_OUT = 2,
}

public enum ISeParameterSourceEnum { NotDefined = 0, Car = 1, Class = 2, Track = 3 }

public enum ISeCustomFieldValueTypeEnum { String = 0, Number = 1, Timespan = 2, Enumeration = 3 }

public enum ISeCustomFieldParentTypeEnum
{
    Event = 0,
    Car = 1,
    Session = 2,
    CarSession = 3,
    Lap = 4,
}

public enum ISeViewItemTypeEnum
{
    StringSingle = 1,
    StringMulti = 2,
    Timespan = 3,
    Numeric = 4,
    LinearModel = 5, CircularModel = 6,
    Combobox = 7,
}

public enum ISeFontStyleEnum { Normal = 1, Italic = 2, Oblique = 3 }

public enum ISeFontStretchEnum
{
    UltraCondensed = 1, ExtraCondensed = 2, Condensed = 3, SemiCondensed = 4, Normal = 5,
    SemiExpanded = 6, Expanded = 7, ExtraExpanded = 8, UltraExpanded = 9,
}

public enum ISeFontWeightEnum { Thin = 100, ExtraLight = 200, Light = 300, Normal = 400, Medium = 500, SemiBold = 600, Bold = 700, ExtraBold = 800, Black = 900 }

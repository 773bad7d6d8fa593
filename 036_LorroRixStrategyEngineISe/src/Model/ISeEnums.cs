namespace LorroRix.StrategyEngine.ISe.Model;

// The engines were written against several namings of the same values; each alias below stands for
// the value of the member it equals, so every caller reads the same meaning.

public enum ISeSessionTypeEnum { Not_Defined = 0, Practice = 1, Qualification = 2, Race = 3 }

public enum ISeDurationTypeEnum
{
    Not_Defined = 0,
    Distance = 1, Laps = Distance, DISTANCE = Distance,
    Duration = 2, Time = Duration, TIME = Duration, Countdown = Duration,
    Both = 4, TimeAndDistance = Both, LapsAndTime = Both, TimeOrLaps = Both,
}

/// <summary>Where the pit box lies against the timing line, i.e. which lap holds the stop.</summary>
public enum ISePitPositionEnum
{
    /// <summary>Line between pit in and box: the stop is on the out lap.</summary>
    NEITHER_POSITION = 0,
    /// <summary>Box before the line: the stop is on the in lap.</summary>
    PIT_IN = 1, InOnly = PIT_IN, Side = PIT_IN, Far = PIT_IN, PitWidening = PIT_IN, DriveThrough = PIT_IN,
    /// <summary>Line before the pit lane: the whole pit lane is in one lap.</summary>
    PIT_OUT = 2, InAndOut = PIT_OUT, Back = PIT_OUT, Near = PIT_OUT, FixedTime = PIT_OUT, Box = PIT_OUT,
}

public enum ISeParameterSourceEnum { NotDefined = 0, None = NotDefined, Car = 1, Class = 2, Track = 3 }

public enum ISeCustomFieldValueTypeEnum { String = 0, Number = 1, Double = Number, Timespan = 2, Enumeration = 3, Enum = Enumeration }

public enum ISeCustomFieldParentTypeEnum
{
    Event = 0, Global = Event, EngineProject = Event,
    Car = 1,
    Session = 2, EngineProjectComputed = Session,
    CarSession = 3, CarCustom = CarSession,
    Lap = 4,
}

public enum ISeViewItemTypeEnum
{
    StringSingle = 1, String = StringSingle, Field = StringSingle,
    StringMulti = 2, Html = StringMulti,
    Timespan = 3,
    Numeric = 4, Double = Numeric, Integer = Numeric,
    LinearModel = 5, CircularModel = 6,
    Combobox = 7, Enum = Combobox,
}

public enum ISeFontStyleEnum { Normal = 1, Italic = 2, Oblique = 3 }

public enum ISeFontStretchEnum
{
    UltraCondensed = 1, ExtraCondensed = 2, Condensed = 3, SemiCondensed = 4, Medium = 5, Normal = Medium,
    SemiExpanded = 6, Expanded = 7, ExtraExpanded = 8, UltraExpanded = 9,
}

public enum ISeFontWeightEnum { Thin = 100, ExtraLight = 200, Light = 300, Normal = 400, Medium = 500, SemiBold = 600, Bold = 700, ExtraBold = 800, Black = 900 }

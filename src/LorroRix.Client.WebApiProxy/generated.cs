namespace LorroRix.Client.WebApiProxy {
    using System = global::System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum DisplayFieldInformationFontWeight {
        
        [System.Runtime.Serialization.EnumMember(Value = @"Thin")]
        Thin = 0,
        
        [System.Runtime.Serialization.EnumMember(Value = @"ExtraLight")]
        ExtraLight = 1,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Light")]
        Light = 2,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Normal")]
        Normal = 3,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Medium")]
        Medium = 4,
        
        [System.Runtime.Serialization.EnumMember(Value = @"SemiBold")]
        SemiBold = 5,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Bold")]
        Bold = 6,
        
        [System.Runtime.Serialization.EnumMember(Value = @"ExtraBold")]
        ExtraBold = 7,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Black")]
        Black = 8,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum DisplayFieldInformationViewItemType {
        
        [System.Runtime.Serialization.EnumMember(Value = @"StringSingle")]
        StringSingle = 0,
        
        [System.Runtime.Serialization.EnumMember(Value = @"StringMulti")]
        StringMulti = 1,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Timespan")]
        Timespan = 2,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Numeric")]
        Numeric = 3,
        
        [System.Runtime.Serialization.EnumMember(Value = @"LinearModel")]
        LinearModel = 4,
        
        [System.Runtime.Serialization.EnumMember(Value = @"CircularModel")]
        CircularModel = 5,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Combobox")]
        Combobox = 6,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum DisplayImageInformationFontStretch {
        
        [System.Runtime.Serialization.EnumMember(Value = @"UltraCondensed")]
        UltraCondensed = 0,
        
        [System.Runtime.Serialization.EnumMember(Value = @"ExtraCondensed")]
        ExtraCondensed = 1,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Condensed")]
        Condensed = 2,
        
        [System.Runtime.Serialization.EnumMember(Value = @"SemiCondensed")]
        SemiCondensed = 3,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Medium")]
        Medium = 4,
        
        [System.Runtime.Serialization.EnumMember(Value = @"SemiExpanded")]
        SemiExpanded = 5,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Expanded")]
        Expanded = 6,
        
        [System.Runtime.Serialization.EnumMember(Value = @"ExtraExpanded")]
        ExtraExpanded = 7,
        
        [System.Runtime.Serialization.EnumMember(Value = @"UltraExpanded")]
        UltraExpanded = 8,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum DisplayImageInformationFontWeight {
        
        [System.Runtime.Serialization.EnumMember(Value = @"Thin")]
        Thin = 0,
        
        [System.Runtime.Serialization.EnumMember(Value = @"ExtraLight")]
        ExtraLight = 1,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Light")]
        Light = 2,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Normal")]
        Normal = 3,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Medium")]
        Medium = 4,
        
        [System.Runtime.Serialization.EnumMember(Value = @"SemiBold")]
        SemiBold = 5,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Bold")]
        Bold = 6,
        
        [System.Runtime.Serialization.EnumMember(Value = @"ExtraBold")]
        ExtraBold = 7,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Black")]
        Black = 8,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum DisplayLabelInformationFontStretch {
        
        [System.Runtime.Serialization.EnumMember(Value = @"UltraCondensed")]
        UltraCondensed = 0,
        
        [System.Runtime.Serialization.EnumMember(Value = @"ExtraCondensed")]
        ExtraCondensed = 1,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Condensed")]
        Condensed = 2,
        
        [System.Runtime.Serialization.EnumMember(Value = @"SemiCondensed")]
        SemiCondensed = 3,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Medium")]
        Medium = 4,
        
        [System.Runtime.Serialization.EnumMember(Value = @"SemiExpanded")]
        SemiExpanded = 5,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Expanded")]
        Expanded = 6,
        
        [System.Runtime.Serialization.EnumMember(Value = @"ExtraExpanded")]
        ExtraExpanded = 7,
        
        [System.Runtime.Serialization.EnumMember(Value = @"UltraExpanded")]
        UltraExpanded = 8,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum DisplayLabelInformationFontWeight {
        
        [System.Runtime.Serialization.EnumMember(Value = @"Thin")]
        Thin = 0,
        
        [System.Runtime.Serialization.EnumMember(Value = @"ExtraLight")]
        ExtraLight = 1,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Light")]
        Light = 2,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Normal")]
        Normal = 3,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Medium")]
        Medium = 4,
        
        [System.Runtime.Serialization.EnumMember(Value = @"SemiBold")]
        SemiBold = 5,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Bold")]
        Bold = 6,
        
        [System.Runtime.Serialization.EnumMember(Value = @"ExtraBold")]
        ExtraBold = 7,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Black")]
        Black = 8,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum RaceItemItemType {
        
        [System.Runtime.Serialization.EnumMember(Value = @"Not_Defined")]
        Not_Defined = 0,
        
        [System.Runtime.Serialization.EnumMember(Value = @"RaceStart")]
        RaceStart = 1,
        
        [System.Runtime.Serialization.EnumMember(Value = @"RaceFinished")]
        RaceFinished = 2,
        
        [System.Runtime.Serialization.EnumMember(Value = @"RacePaused")]
        RacePaused = 3,
        
        [System.Runtime.Serialization.EnumMember(Value = @"YellowFlag")]
        YellowFlag = 4,
        
        [System.Runtime.Serialization.EnumMember(Value = @"SafetyCar")]
        SafetyCar = 5,
        
        [System.Runtime.Serialization.EnumMember(Value = @"SlowZone")]
        SlowZone = 6,
        
        [System.Runtime.Serialization.EnumMember(Value = @"FullCourseYellow")]
        FullCourseYellow = 7,
        
        [System.Runtime.Serialization.EnumMember(Value = @"RedFlag")]
        RedFlag = 8,
        
        [System.Runtime.Serialization.EnumMember(Value = @"DryStart")]
        DryStart = 9,
        
        [System.Runtime.Serialization.EnumMember(Value = @"WetStart")]
        WetStart = 10,
        
        [System.Runtime.Serialization.EnumMember(Value = @"RainStart")]
        RainStart = 11,
        
        [System.Runtime.Serialization.EnumMember(Value = @"FullRainStart")]
        FullRainStart = 12,
        
        [System.Runtime.Serialization.EnumMember(Value = @"GreenFlag")]
        GreenFlag = 13,
        
        [System.Runtime.Serialization.EnumMember(Value = @"CheckeredFlag")]
        CheckeredFlag = 14,
        
        [System.Runtime.Serialization.EnumMember(Value = @"PendingSession")]
        PendingSession = 15,
        
        [System.Runtime.Serialization.EnumMember(Value = @"ActiveSession")]
        ActiveSession = 16,
        
        [System.Runtime.Serialization.EnumMember(Value = @"TrackCondition")]
        TrackCondition = 17,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Brightness")]
        Brightness = 18,
        
        [System.Runtime.Serialization.EnumMember(Value = @"VirtualSafetyCar")]
        VirtualSafetyCar = 19,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Code60")]
        Code60 = 20,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum SectorTimeTimeType {
        
        [System.Runtime.Serialization.EnumMember(Value = @"Not_Defined")]
        Not_Defined = 0,
        
        [System.Runtime.Serialization.EnumMember(Value = @"FL")]
        FL = 1,
        
        [System.Runtime.Serialization.EnumMember(Value = @"FLBox")]
        FLBox = 2,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I1")]
        I1 = 3,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I2")]
        I2 = 4,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I3")]
        I3 = 5,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I4")]
        I4 = 6,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I5")]
        I5 = 7,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I6")]
        I6 = 8,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I7")]
        I7 = 9,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I8")]
        I8 = 10,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I9")]
        I9 = 11,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I10")]
        I10 = 12,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I11")]
        I11 = 13,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I12")]
        I12 = 14,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I13")]
        I13 = 15,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I14")]
        I14 = 16,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I15")]
        I15 = 17,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I16")]
        I16 = 18,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I17")]
        I17 = 19,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I18")]
        I18 = 20,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I19")]
        I19 = 21,
        
        [System.Runtime.Serialization.EnumMember(Value = @"I20")]
        I20 = 22,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L1")]
        L1 = 23,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L2")]
        L2 = 24,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L3")]
        L3 = 25,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L4")]
        L4 = 26,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L5")]
        L5 = 27,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L6")]
        L6 = 28,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L7")]
        L7 = 29,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L8")]
        L8 = 30,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L9")]
        L9 = 31,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L10")]
        L10 = 32,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L11")]
        L11 = 33,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L12")]
        L12 = 34,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L13")]
        L13 = 35,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L14")]
        L14 = 36,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L15")]
        L15 = 37,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L16")]
        L16 = 38,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L17")]
        L17 = 39,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L18")]
        L18 = 40,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L19")]
        L19 = 41,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L20")]
        L20 = 42,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L21")]
        L21 = 43,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L22")]
        L22 = 44,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L23")]
        L23 = 45,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L24")]
        L24 = 46,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L25")]
        L25 = 47,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L26")]
        L26 = 48,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L27")]
        L27 = 49,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L28")]
        L28 = 50,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L29")]
        L29 = 51,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L30")]
        L30 = 52,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L31")]
        L31 = 53,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L32")]
        L32 = 54,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L33")]
        L33 = 55,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L34")]
        L34 = 56,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L35")]
        L35 = 57,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L36")]
        L36 = 58,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L37")]
        L37 = 59,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L38")]
        L38 = 60,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L39")]
        L39 = 61,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L40")]
        L40 = 62,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L41")]
        L41 = 63,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L42")]
        L42 = 64,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L43")]
        L43 = 65,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L44")]
        L44 = 66,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L45")]
        L45 = 67,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L46")]
        L46 = 68,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L47")]
        L47 = 69,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L48")]
        L48 = 70,
        
        [System.Runtime.Serialization.EnumMember(Value = @"L49")]
        L49 = 71,
        
        [System.Runtime.Serialization.EnumMember(Value = @"IN")]
        IN = 72,
        
        [System.Runtime.Serialization.EnumMember(Value = @"OUT")]
        OUT = 73,
        
        [System.Runtime.Serialization.EnumMember(Value = @"SpecialLap")]
        SpecialLap = 74,
        
        [System.Runtime.Serialization.EnumMember(Value = @"CarOnTrack")]
        CarOnTrack = 75,
        
        [System.Runtime.Serialization.EnumMember(Value = @"PowerModeStandard")]
        PowerModeStandard = 76,
        
        [System.Runtime.Serialization.EnumMember(Value = @"PowerModeFanboost")]
        PowerModeFanboost = 77,
        
        [System.Runtime.Serialization.EnumMember(Value = @"PowerModeAttack")]
        PowerModeAttack = 78,
        
        [System.Runtime.Serialization.EnumMember(Value = @"A18_2")]
        A18_2 = 79,
        
        [System.Runtime.Serialization.EnumMember(Value = @"A18_3")]
        A18_3 = 80,
        
        [System.Runtime.Serialization.EnumMember(Value = @"S6_1")]
        S6_1 = 81,
        
        [System.Runtime.Serialization.EnumMember(Value = @"S6_2")]
        S6_2 = 82,
        
        [System.Runtime.Serialization.EnumMember(Value = @"A6_1")]
        A6_1 = 83,
        
        [System.Runtime.Serialization.EnumMember(Value = @"A6_2")]
        A6_2 = 84,
        
        [System.Runtime.Serialization.EnumMember(Value = @"A6_3")]
        A6_3 = 85,
        
        [System.Runtime.Serialization.EnumMember(Value = @"S7_1")]
        S7_1 = 86,
        
        [System.Runtime.Serialization.EnumMember(Value = @"S7_2")]
        S7_2 = 87,
        
        [System.Runtime.Serialization.EnumMember(Value = @"A7_1")]
        A7_1 = 88,
        
        [System.Runtime.Serialization.EnumMember(Value = @"A7_2")]
        A7_2 = 89,
        
        [System.Runtime.Serialization.EnumMember(Value = @"A7_3")]
        A7_3 = 90,
        
        [System.Runtime.Serialization.EnumMember(Value = @"S8_1")]
        S8_1 = 91,
        
        [System.Runtime.Serialization.EnumMember(Value = @"S8_2")]
        S8_2 = 92,
        
        [System.Runtime.Serialization.EnumMember(Value = @"A8_1")]
        A8_1 = 93,
        
        [System.Runtime.Serialization.EnumMember(Value = @"A8_2")]
        A8_2 = 94,
        
        [System.Runtime.Serialization.EnumMember(Value = @"A8_3")]
        A8_3 = 95,
        
        [System.Runtime.Serialization.EnumMember(Value = @"S9_1")]
        S9_1 = 96,
        
        [System.Runtime.Serialization.EnumMember(Value = @"S9_2")]
        S9_2 = 97,
        
        [System.Runtime.Serialization.EnumMember(Value = @"A11_1")]
        A11_1 = 98,
        
        [System.Runtime.Serialization.EnumMember(Value = @"A11_2")]
        A11_2 = 99,
        
        [System.Runtime.Serialization.EnumMember(Value = @"A11_3")]
        A11_3 = 100,
        
        [System.Runtime.Serialization.EnumMember(Value = @"A18_1")]
        A18_1 = 101,
        
        [System.Runtime.Serialization.EnumMember(Value = @"XTRAFEED_I1")]
        XTRAFEED_I1 = 102,
        
        [System.Runtime.Serialization.EnumMember(Value = @"XTRAFEED_I2")]
        XTRAFEED_I2 = 103,
        
        [System.Runtime.Serialization.EnumMember(Value = @"XTRAFEED_I3")]
        XTRAFEED_I3 = 104,
        
        [System.Runtime.Serialization.EnumMember(Value = @"XTRAFEED_I4")]
        XTRAFEED_I4 = 105,
        
        [System.Runtime.Serialization.EnumMember(Value = @"XTRAFEED_I5")]
        XTRAFEED_I5 = 106,
        
        [System.Runtime.Serialization.EnumMember(Value = @"XTRAFEED_I6")]
        XTRAFEED_I6 = 107,
        
        [System.Runtime.Serialization.EnumMember(Value = @"XTRAFEED_I7")]
        XTRAFEED_I7 = 108,
        
        [System.Runtime.Serialization.EnumMember(Value = @"XTRAFEED_I8")]
        XTRAFEED_I8 = 109,
        
        [System.Runtime.Serialization.EnumMember(Value = @"XTRAFEED_I9")]
        XTRAFEED_I9 = 110,
        
        [System.Runtime.Serialization.EnumMember(Value = @"XTRAFEED_I10")]
        XTRAFEED_I10 = 111,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum TrackSectionType {
        
        [System.Runtime.Serialization.EnumMember(Value = @"Intermediary")]
        Intermediary = 0,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Speed")]
        Speed = 1,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Acceleration")]
        Acceleration = 2,
        
        [System.Runtime.Serialization.EnumMember(Value = @"FinishLine")]
        FinishLine = 3,
        
        [System.Runtime.Serialization.EnumMember(Value = @"FinishLineBox")]
        FinishLineBox = 4,
        
        [System.Runtime.Serialization.EnumMember(Value = @"IN")]
        IN = 5,
        
        [System.Runtime.Serialization.EnumMember(Value = @"OUT")]
        OUT = 6,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Section")]
        Section = 7,
        
        [System.Runtime.Serialization.EnumMember(Value = @"Marker")]
        Marker = 8,
    }
}

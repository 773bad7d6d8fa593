namespace LorroRix.StaticData
{
    /// <summary>
    /// Not_Defined is 0 and is also the default.
    /// </summary>
    public enum SessionType
    {
        Not_Defined = 0,
        Practice = 1,
        Qualification = 2,        
        Race = 3,
        None = Not_Defined,

        // Names the data streams use for the same sessions.
        NO_SESSION = Not_Defined,
        UNKNOWN = Not_Defined,
        Unknown = Not_Defined,
        PRACTICE = Practice,
        QUALIF = Qualification,
        Qualifying = Qualification,
        RACE = Race,
        QUALIFICATION = Qualification,
        Undefined = Not_Defined
    }
}

using System;

namespace LorroRix.StaticData
{
    /// <summary>
    /// Explicit numbers keep stored value kinds stable.
    /// </summary>
    public enum CustomFieldValueType
    {
        String = 0,
        Number = 1,
        Timespan = 2,
        Enumeration = 3,
        // Whole numbers, shown in an integer column, and colours kept as text.
        INTEGER = 4,
        RGB = 5,
    }
}

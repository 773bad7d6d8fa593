namespace LorroRix.StrategyEngine.ISe;

public static class Extensions
{
    /// <summary>
    /// Converts between two enums that share member names (the numbers may differ): any name of the
    /// value that the target knows wins, else the same number if the target defines it, else default.
    /// A null value (an unset nullable enum) gives default.
    /// </summary>
    public static T ConvertEnum<T>(this Enum value) where T : struct, Enum
    {
        if (value is null)
            return default;
        var type = value.GetType();
        foreach (var name in Enum.GetNames(type))
        {
            if (Equals(Enum.Parse(type, name), value) && Enum.TryParse(name, out T byName))
                return byName;
        }
        var number = Convert.ToInt64(value);
        foreach (T t in Enum.GetValues<T>())
        {
            if (Convert.ToInt64(t) == number)
                return t;
        }
        return default;
    }
}

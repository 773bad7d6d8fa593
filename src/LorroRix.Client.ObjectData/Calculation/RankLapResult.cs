/*
 * Subclasses RankResult without adding fields; the distinct runtime type keeps it from equalling a
 * plain RankResult with the same values.
 */
namespace LorroRix.Client.ObjectData.Calculation;

public class RankLapResult : RankResult
{
    /// <summary>
    /// RankResult.Clone creates copies through Activator.CreateInstance, which needs this public
    /// parameterless constructor.
    /// </summary>
    public RankLapResult()
    { }

    public override bool Equals(object? obj)
    {
        if (obj is null)
            return false;

        if (ReferenceEquals(this, obj))
            return true;

        if (obj.GetType() != GetType())
            return false;

        return Equals((RankLapResult)obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    protected bool Equals(RankLapResult other) => base.Equals(other);

}

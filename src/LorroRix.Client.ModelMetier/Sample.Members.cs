internal partial struct Sample
{
    /// <summary>Race time of the passing.</summary>
    public double TimeIn { get => pi; set => pi = value; }
    /// <summary>Time spent in the pits, for a pit exit.</summary>
    public double InOutTime { get => pk; set => pk = value; }
}

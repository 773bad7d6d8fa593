internal partial struct Sample
{
    /// <summary>Race time of the passing.</summary>
    public double TimeIn { get => timeIn; set => timeIn = value; }
    /// <summary>Time spent in the pits, for a pit exit.</summary>
    public double InOutTime { get => inOutTime; set => inOutTime = value; }
}

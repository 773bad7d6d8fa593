/*
 * Holds per-car lap data: identity, number, color, driver name, rank, cumulative gap and lap-time
 * delta.
 */
using Atom.Core;

internal partial struct LapRecord
{
    private long carId;
  
    private string carNumber;

    private string carColor;

    private string driverShortName;

    private double cummulatedGap;

    private int carRank;

    private double deltaLaptime;
}

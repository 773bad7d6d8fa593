/*
 * Averages the reference lap time over the cars whose class equals the category name, skipping
 * cars with no car object or class; with no match LapTimeRef is 0 rather than a division by zero.
 */
namespace LorroRix.StrategyEngine.Zenvetor;

internal class ParametersCategory
{
    public ParametersCategory(string cat, IEnumerable<ContextCar> carsCtx)
    {
        int catcarCount = 0;
        double catRefLapTimeSum = 0;
        foreach (var carCtx in carsCtx)
        {
            if (carCtx.CarObj is not null && carCtx.CarObj.Class is not null && carCtx.CarObj.Class.Equals(cat))
            {
                catcarCount++;
                catRefLapTimeSum += carCtx.Param.LapTimeRef;
            }
        }

        CategoryName = cat;
        LapTimeRef = catcarCount > 0 ? catRefLapTimeSum / catcarCount : 0;
    }

    public string CategoryName { get; private set; }
    public double LapTimeRef { get; private set; }
}

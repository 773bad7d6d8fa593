/*
 * Captures a car's strategy inputs once, at construction. For lap time, fuel stint length, fuel
 * pit stop, tyre stint count, tyre change time and last pit stop, it holds a reference value, a
 * manual override and a choice string. References come from the car's own parameters or from
 * global custom values. Overrides and choices are custom values keyed by the car id, and default
 * to 0 and "Auto" when absent. The car is read through the parent context, so _parent is assigned
 * first.
 */
using NLog;
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Zenvetor;

internal class ParametersCar
{
    // Ideal Tyres Stints Count value when there is no other source
    public const double defaultTyresStintsCount = 2;

    private readonly ContextCar _parent;

    public ParametersCar(ContextCar carCtx, ContextGlobal globalCtx)
    {
        _parent = carCtx;

        PitPosition = CarObj.PitPosition;
        // The car's reference lap time must be set; reading Value on a null nullable throws
        // InvalidOperationException.
        LapTimeRef = CarObj.CarParameters.LapTimeRef!.Value;
        LapTimeManual = Core.ManagerCustomValues.Instance.GetCustomValue("LapTimeManual", CarObj.Id)?.TimespanValue ?? 0;
        LapTimeChoice = Core.ManagerCustomValues.Instance.GetCustomValue("LapTimeChoice", CarObj.Id)?.StringValue ?? "Auto";

        FuelStintLapCountRef = CarObj.CarParameters.LapStint;
        // The cast truncates, so a stored 12.7 becomes 12.
        FuelStintLapCountManual = (int)(Core.ManagerCustomValues.Instance.GetCustomValue("FuelStintLapCountManual", CarObj.Id)?.NumberValue ?? 0);
        FuelStintLapCountChoice = Core.ManagerCustomValues.Instance.GetCustomValue("FuelStintLapCountChoice", CarObj.Id)?.StringValue ?? "Auto";

        FuelPitStopRef = CarObj.CarParameters.PitStopTime;
        FuelPitStopManual = Core.ManagerCustomValues.Instance.GetCustomValue("FuelPitStopManual", CarObj.Id)?.NumberValue ?? 0;
        FuelPitStopChoice = Core.ManagerCustomValues.Instance.GetCustomValue("FuelPitStopChoice", CarObj.Id)?.StringValue ?? "Auto";


        // Unlike the per-car values, the tyre references are looked up without a car id, so every
        // car gets the same ones; any fractional part of the stored count is dropped.
        TyresStintsCountRef = (int)(Core.ManagerCustomValues.Instance.GetCustomValue("TyresStintsCountRef")?.NumberValue ?? defaultTyresStintsCount);
        TyresStintsCountManual = (int)(Core.ManagerCustomValues.Instance.GetCustomValue("TyresStintsCountManual", CarObj.Id)?.NumberValue ?? 0);
        TyresStintsCountChoice = Core.ManagerCustomValues.Instance.GetCustomValue("TyresStintsCountChoice", CarObj.Id)?.StringValue ?? "Auto";

        TyresChangeTimeRef = Core.ManagerCustomValues.Instance.GetCustomValue("TyresChangeTimeRef")?.NumberValue ?? 0;
        TyresChangeTimeManual = Core.ManagerCustomValues.Instance.GetCustomValue("TyresChangeTimeManual", CarObj.Id)?.NumberValue ?? 0;
        TyresChangeTimeChoice = Core.ManagerCustomValues.Instance.GetCustomValue("TyresChangeTimeChoice", CarObj.Id)?.StringValue ?? "Auto";

        LastPitStopRef = CarObj.CarParameters.LastPitStopTime;
        LastPitStopManual = Core.ManagerCustomValues.Instance.GetCustomValue("LastPitStopManual", CarObj.Id)?.NumberValue ?? 0;
        LastPitStopChoice = Core.ManagerCustomValues.Instance.GetCustomValue("LastPitStopChoice", CarObj.Id)?.StringValue ?? "Auto";
    }

    public ISePitPositionEnum PitPosition { get; private set; }

    /// <summary>
    /// Reference lap time of a car, with reference racemotion time.
    /// </summary>
    public double LapTimeRef { get; private set; }
    public double LapTimeManual { get; private set; }
    public string LapTimeChoice { get; private set; }




    /// <summary>
    /// Reference fuel lap stint of a car.
    /// </summary>
    public int FuelStintLapCountRef { get; private set; }
    public int FuelStintLapCountManual { get; private set; }
    public string FuelStintLapCountChoice { get; private set; }

    public double FuelPitStopRef { get; private set; }
    public double FuelPitStopManual { get; private set; }
    public string FuelPitStopChoice { get; private set; }





    /// <summary>
    /// Reference tyres stints count of a car.
    /// </summary>
    public int TyresStintsCountRef { get; private set; }
    public int TyresStintsCountManual { get; private set; }
    public string TyresStintsCountChoice { get; private set; }

    public double TyresChangeTimeRef { get; private set; }
    public double TyresChangeTimeManual { get; private set; }
    public string TyresChangeTimeChoice { get; private set; }

    public double LastPitStopRef { get; private set; }
    public double LastPitStopManual { get; private set; }
    public string LastPitStopChoice { get; private set; }

    /// <summary>
    /// Resolved through the parent on each access rather than stored.
    /// </summary>
    private ISeCar CarObj => _parent.CarObj;

}

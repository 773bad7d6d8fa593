/*
 * Data contract for one lap result of a car, carrying lap, sector, speed, best-time and gap
 * figures, and adapting them for the strategy engine through ISeCarResult. The best times, diff,
 * gap, moving average, ideal lap and best sector arrays are exposed through explicit
 * implementations that divide the stored values by 1000. Interface callers therefore see values a
 * thousandth of what is serialized, while JSON and XML clients get the raw numbers.
 */
using LorroRix.StrategyEngine.ISe.Model;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LorroRix.Client.WebApi.Model;

[DataContract]
public class CarResult : ISeCarResult
{
    [Required]
    [DataMember(Order = 1)]
    public int LapNumber { get; set; }

    [Required]
    [DataMember(Order = 2)]
    public long CarId { get; set; }

    [DataMember(Order = 3)]
    public string CarNumber { get; set; }

    [Required]
    [DataMember(Order = 4)]
    public double Laptime { get; set; }

    [Required]
    [DataMember(Order = 5)]
    public long PassingTime { get; set; }

    [Required]
    [DataMember(Order = 6)]
    public double RaceTime { get; set; }

    [Required]
    [DataMember(Order = 7)]
    public long DriverId { get; set; }

    [DataMember(Order = 8)]
    public string DriverName { get; set; }

    [DataMember(Order = 9)]
    public bool IsCurrentRunningLap { get; set; }

    [DataMember(Order = 10)]
    public SectorTime[] Sectors { get; set; }

    /// <summary>
    /// Order 34 places SectionTimes after the order 33 members in serialized output, although it is
    /// declared here.
    /// </summary>
    [DataMember(Order = 34)]
    public SectorTime[] SectionTimes { get; set; }

    [DataMember(Order = 11)]
    public Speed[] Speeds { get; set; }

    [DataMember(Order = 12)]
    public PitInfo InOuts { get; set; }

    [DataMember(Order = 13)]
    public bool IsUsed { get; set; }

    [DataMember(Order = 14)]
    public string TeamName { get; set; }

    [DataMember(Order = 15)]
    public string Category { get; set; }

    [DataMember(Order = 16)]
    public int? Rank { get; set; }

    [DataMember(Order = 17)]
    public double? BestLaptime { get; set; }

    [DataMember(Order = 18)]
    public double? BestOverallLaptime { get; set; }

    [DataMember(Order = 19)]
    public float[] BestCarSpeedArray { get; set; }

    [DataMember(Order = 20)]
    public float[] BestOverallSpeedArray { get; set; }

    [DataMember(Order = 21)]
    public double[] BestCarSectorArray { get; set; }

    [DataMember(Order = 22)]
    public double[] BestOverallSectorArray { get; set; }

    /// <summary>
    /// Orders 35 and 36 likewise put these two arrays at the end of the serialized member list.
    /// </summary>
    [DataMember(Order = 35)]
    public double[] BestCarSectionTimeArray { get; set; }

    [DataMember(Order = 36)]
    public double[] BestOverallSectionTimeArray { get; set; }

    [DataMember(Order = 23)]
    public double? Diff { get; set; }

    [DataMember(Order = 24)]
    public double? Gap { get; set; }

    [DataMember(Order = 25)]
    public TrackStatus TrackStatus { get; set; }

    [DataMember(Order = 26)]
    public bool IsRetired { get; set; }

    [DataMember(Order = 27)]
    public double? MovingAverageLaptime { get; set; }

    [DataMember(Order = 28)]
    public double? IdealLaptime { get; set; }

    [DataMember(Order = 29)]
    public double? VMax { get; set; }

    [DataMember(Order = 30)]
    public long SessionId { get; set; }

    #region ISeCarResult

    /// <summary>
    /// These three members sit in the interface region but are public and unscaled, unlike the
    /// explicit members below.
    /// </summary>
    [Required]
    [DataMember(Order = 31)]
    public double LastLaptime { get; set; }

    [Required]
    [DataMember(Order = 32)]
    public long LastPassingTime { get; set; }

    [Required]
    [DataMember(Order = 33)]
    public double LastRaceTime { get; set; }

    /// <summary>
    /// A null best time stays null; otherwise it is divided by 1000, so 83456 becomes 83.456.
    /// </summary>
    double? ISeCarResult.BestLaptime => this.BestLaptime == null ? null : this.BestLaptime / 1000.0;

    double? ISeCarResult.BestOverallLaptime => this.BestOverallLaptime == null ? null : this.BestOverallLaptime / 1000.0;

    /// <summary>
    /// The sector arrays go through DivideArray, so [30500, 41250] reaches the engine as [30.5,
    /// 41.25], while a null or empty array arrives as null.
    /// </summary>
    IEnumerable<double> ISeCarResult.BestCarSectorArray => DivideArray(this.BestCarSectorArray, 1000.0);

    IEnumerable<double> ISeCarResult.BestOverallSectorArray => DivideArray(this.BestOverallSectorArray, 1000.0);

    double? ISeCarResult.Diff => this.Diff == null ? null : this.Diff / 1000.0;

    double? ISeCarResult.Gap => this.Gap == null ? null : this.Gap / 1000.0;

    double? ISeCarResult.MovingAverageLaptime => this.MovingAverageLaptime == null ? null : this.MovingAverageLaptime / 1000.0;

    double? ISeCarResult.IdealLaptime => this.IdealLaptime == null ? null : this.IdealLaptime / 1000.0;

    /// <summary>
    /// Builds a new array holding each value divided by divider and leaves the input untouched. It
    /// returns null rather than an empty array when values is null or empty or divider is zero, so
    /// interface callers must handle null sequences.
    /// </summary>
    private double[] DivideArray(double[] values, double divider)
    {
        double[] result = null;

        if ((values != null) && (values.Length > 0) && (divider != 0))
        {
            result = new double[values.Length];

            for (int i = 0; i < values.Length; i++)
            {
                result[i] = values[i] / divider;
            }
        }

        return result;
    }

    #endregion
}

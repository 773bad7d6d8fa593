/*
 * RaceParameters holds the race parameters for one car, each paired with a ParameterSource
 * recording where that value came from. It is handed to the strategy engine as ISeRaceParameters.
 * Only two interface members are implemented explicitly: one translates the lap-time reference
 * source into the engine's enum, and one rescales the stint duration. Other members resolve by
 * matching public properties.
 */
using System.Runtime.Serialization;

using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.Client.WebApi.Model;

[DataContract]
public class RaceParameters : ISeRaceParameters
{
    [DataMember(Order = 1)]
    public Int64 CarId { get; set; }

    [DataMember(Order = 2)]
    public Double? LapTimeRef{ get; set; }
    [DataMember(Order = 3)]
    public ParameterSource LapTimeRefSource{ get; set; }

    [DataMember(Order = 4)]
    public Int32 LapStint{ get; set; }
    [DataMember(Order = 5)]
    public ParameterSource LapStintSource{ get; set; }

    [DataMember(Order = 6)]
    public Double PitStopTime{ get; set; }
    [DataMember(Order = 7)]
    public ParameterSource PitStopTimeSource{ get; set; }

    [DataMember(Order = 8)]
    public Double LastPitStopTime{ get; set; }
    [DataMember(Order = 9)]
    public ParameterSource LastPitStopTimeSource{ get; set; }

    [DataMember(Order = 10)]
    public Int32 StintDuration{ get; set; }
    [DataMember(Order = 11)]
    public ParameterSource StintDurationSource{ get; set; }

    [DataMember(Order = 12)]
    public Boolean EndRaceMode{ get; set; }
    [DataMember(Order = 13)]
    public ParameterSource EndRaceModeSource{ get; set; }

    #region interface ISeRaceParameters
    /// <summary>
    /// The mapping goes by name. Any value outside Car, Track and Class becomes NotDefined, so a
    /// new ParameterSource value needs its own case here.
    /// </summary>
    ISeParameterSourceEnum ISeRaceParameters.LapTimeRefSource { 
        get 
        {
            return LapTimeRefSource switch
            {
                ParameterSource.Car => ISeParameterSourceEnum.Car,
                ParameterSource.Track => ISeParameterSourceEnum.Track,
                ParameterSource.Class => ISeParameterSourceEnum.Class,
                _ => ISeParameterSourceEnum.NotDefined,
            };
        } 
    }

    /// <summary>
    /// The stored integer is multiplied by 60 and returned as a Double. For example, 45 becomes
    /// 2700.
    /// </summary>
    Double ISeRaceParameters.StintDuration => StintDuration*60;
    #endregion
}

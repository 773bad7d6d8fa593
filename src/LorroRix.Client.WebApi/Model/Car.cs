/*
 * Data contract for one car in an event, serialized in DataMember order and also handed to the
 * strategy engine through ISeCar. The explicit ISeCar members pass the drivers and race parameters
 * through as they are and translate the pit position enum into the engine's own enum.
 */
using LorroRix.StrategyEngine.ISe.Model;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LorroRix.Client.WebApi.Model;

[DataContract]
public class Car : ISeCar
{
    [DataMember(Order = 1)]
    [Required]
    public long Id { get; set; }

    [DataMember(Order = 2)]
    [Required]
    public string CarNumber { get; set; }

    [DataMember(Order = 3)]
    public string TeamName { get; set; }

    [DataMember(Order = 4)]
    public string Class { get; set; }

    [DataMember(Order = 5)]
    public string Color { get; set; }

    [DataMember(Order = 6)]
    [Required]
    public Driver[] Drivers { get; set; }

    [DataMember(Order = 8)]
    public double? DefaultLapTime { get; set; }

    [DataMember(Order = 9)]
    public string ProviderId { get; set; }

    [DataMember(Order = 10)]
    public CarPitStopPosition PitPosition { get; set; }

    [DataMember(Order = 11)]
    public bool IsInMyTeam { get; set; }

    [DataMember(Order = 12)]
    public bool IsEnemyToFollow { get; set; }

    [DataMember(Order = 13)]
    public bool Watch { get; set; }

    [DataMember(Order = 14)]
    public int? LapStint { get; set; }

    [DataMember(Order = 15)]
    public double? PitStopTime { get; set; }

    [DataMember(Order = 16)]
    public double? LastPitStopTime { get; set; }

    [DataMember(Order = 17)]
    public RaceParameters CarParameters { get; set; }

    [DataMember(Order = 18)]
    public string TyreManufacturer { get; set; }

    [DataMember(Order = 19)]
    public long EventId { get; set; }

    #region ISeCar

    /// <summary>
    /// The Driver array is returned directly as the interface sequence, so a null array reaches the
    /// engine as null.
    /// </summary>
    IEnumerable<ISeDriver> ISeCar.Drivers => this.Drivers;

    /// <summary>
    /// Only two positions map to a pit state: IN_PIT_CH_OUT becomes PIT_IN and CH_IN_PIT_OUT
    /// becomes PIT_OUT. Every other value yields NEITHER_POSITION.
    /// </summary>
    ISePitPositionEnum ISeCar.PitPosition => this.PitPosition switch
    {
        CarPitStopPosition.IN_PIT_CH_OUT => ISePitPositionEnum.PIT_IN,
        CarPitStopPosition.CH_IN_PIT_OUT => ISePitPositionEnum.PIT_OUT,
        _ => ISePitPositionEnum.NEITHER_POSITION
    };

    /// <summary>
    /// Passed through unchanged, so the engine sees the same RaceParameters instance the client
    /// serialized.
    /// </summary>
    ISeRaceParameters ISeCar.CarParameters => this.CarParameters;

    #endregion
}

/*
 * Session is the serializable description of one session: its type, how its length is defined, its
 * distance and duration, a live reference point and its event. As ISeSession, it maps the client
 * enums onto the engine enums and multiplies the duration by 60. Any enum value without a case
 * maps to the engine's Not_Defined.
 */
using System.Runtime.Serialization;

using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.Client.WebApi.Model;

[DataContract]
public class Session : ISeSession
{
    [DataMember(Order = 1)]
    public Int64 Id { get; set; }
    [DataMember(Order = 2)]
    public String? Name { get; set; }
    [DataMember(Order = 3)]
    public DateTime DateSession { get; set; }
    [DataMember(Order = 4)]
    public String? Description { get; set; }
    [DataMember(Order = 5)]
    public SessionType SessionType { get; set; }
    [DataMember(Order = 6)]
    public DurationType DurationType { get; set; }
    [DataMember(Order = 7)]
    public Int32 SessionDistance { get; set; }
    [DataMember(Order = 8)]
    public Int32 SessionDuration { get; set; }

    /// <summary>
    /// The backing fields only pass values through, with no checks or conversion.
    /// </summary>
    private double _refPointLatitudeLive;
    [DataMember(Order = 9)]
    public Double RefPointLatitudeLive { 
        get => _refPointLatitudeLive;
        set => _refPointLatitudeLive = value;
    }

    private double _refPointLongitudeLive;
    [DataMember(Order = 10)]
    public Double RefPointLongitudeLive { 
        get => _refPointLongitudeLive;
        set => _refPointLongitudeLive = value; 
    }

    [DataMember(Order = 11)]
    public Int64 EventId { get; set; }

    #region interface
    /// <summary>
    /// For example, a stored SessionDuration of 90 reaches the engine as 5400.
    /// </summary>
    Int32 ISeSession.SessionDuration => SessionDuration * 60;

    /// <summary>
    /// Sessions of any other type map to Not_Defined, so adding a SessionType value needs a
    /// matching case here.
    /// </summary>
    ISeSessionTypeEnum ISeSession.SessionType => this.SessionType switch
    {
        SessionType.Practice => ISeSessionTypeEnum.Practice,
        SessionType.Qualification => ISeSessionTypeEnum.Qualification,
        SessionType.Race => ISeSessionTypeEnum.Race,
        _ => ISeSessionTypeEnum.Not_Defined,
    };

    /// <summary>
    /// Note the renaming: DurationAndDistance becomes Both, and anything unlisted becomes
    /// Not_Defined.
    /// </summary>
    ISeDurationTypeEnum ISeSession.DurationType => this.DurationType switch{
        DurationType.Distance => ISeDurationTypeEnum.Distance,
        DurationType.Duration => ISeDurationTypeEnum.Duration,
        DurationType.DurationAndDistance => ISeDurationTypeEnum.Both,
        _ => ISeDurationTypeEnum.Not_Defined,
    };
    #endregion
}

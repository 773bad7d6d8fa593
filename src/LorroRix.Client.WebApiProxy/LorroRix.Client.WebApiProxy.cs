#pragma warning disable
#nullable enable

namespace LorroRix.Client.WebApiProxy
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class Lap : global::LorroRix.StrategyEngine.ISe.Model.ISeLap
    {
        [Newtonsoft.Json.JsonProperty("LapNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? LapNumber { get; set; }
        
        int global::LorroRix.StrategyEngine.ISe.Model.ISeLap.LapNumber
        {
            get => this.LapNumber ?? 0;
            set 
            { 
                this.LapNumber = value; 
                if (this.InOuts != null) {
                    this.InOuts.LapNumber = value;
                }
            }
        }
        
        [Newtonsoft.Json.JsonProperty("CarId", Required = Newtonsoft.Json.Required.Always)]
        public long CarId { get; set; }
        
        long global::LorroRix.StrategyEngine.ISe.Model.ISeLap.CarId
        {
            get => this.CarId;
            set 
            { 
                this.CarId = value;
                if (this.InOuts != null) {
                    this.InOuts.CarId = value;
                }
            }
        }
        
        [Newtonsoft.Json.JsonProperty("CarNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? CarNumber { get; set; }
        
        [Newtonsoft.Json.JsonProperty("Laptime", Required = Newtonsoft.Json.Required.Always)]
        public double Laptime { get; set; }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeLap.Laptime
        {
            get => this.Laptime / 1000.0;
            set => this.Laptime = value * 1000.0;
        }
        
        [Newtonsoft.Json.JsonProperty("PassingTime", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long? PassingTime { get; set; }
        
        protected long PassingTimeMs
        {
            get => this.PassingTime ?? 0;
            set => this.PassingTime = value;
        }

        long global::LorroRix.StrategyEngine.ISe.Model.ISeLap.PassingTimeMs
        {
            get => this.PassingTimeMs;
            set => this.PassingTimeMs = value;
        }
        
        [Newtonsoft.Json.JsonProperty("RaceTime", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? RaceTime { get; set; }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeLap.RaceTime
        {
            get => (this.RaceTime ?? 0) / 1000.0;
            set => this.RaceTime = value * 1000.0;
        }
        
        [Newtonsoft.Json.JsonProperty("DriverId", Required = Newtonsoft.Json.Required.Always)]
        public long DriverId { get; set; }
        
        long global::LorroRix.StrategyEngine.ISe.Model.ISeLap.DriverId
        {
            get => this.DriverId;
            set => this.DriverId = value;
        }
        
        [Newtonsoft.Json.JsonProperty("DriverName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? DriverName { get; set; }
        
        [Newtonsoft.Json.JsonProperty("NbPitstop", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? NbPitstop { get; set; }
        
        [Newtonsoft.Json.JsonProperty("IsCurrentRunningLap", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? IsCurrentRunningLap { get; set; }
        
        protected bool IsSpecialLap
        {
            get => this.InOuts?.IsSpecialLap ?? false;
        }
        
        bool global::LorroRix.StrategyEngine.ISe.Model.ISeLap.IsSpecialLap => this.IsSpecialLap;
        
        bool global::LorroRix.StrategyEngine.ISe.Model.ISeLap.IsCurrentRunningLap => this.IsCurrentRunningLap ?? false;
        
        [Newtonsoft.Json.JsonProperty("Sectors", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.List<SectorTime>? Sectors { get; set; }
        
        [Newtonsoft.Json.JsonProperty("Speeds", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.List<Speed>? Speeds { get; set; }
        
        [Newtonsoft.Json.JsonProperty("InOuts", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public PitInfo? InOuts { get; set; }
        
        [Newtonsoft.Json.JsonProperty("IsUsed", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? IsUsed { get; set; }
        
        bool global::LorroRix.StrategyEngine.ISe.Model.ISeLap.IsUsed
        {
            get => this.IsUsed ?? false;
            set => this.IsUsed = value;
        }
        
        [Newtonsoft.Json.JsonProperty("TrackStatus", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public TrackStatus? TrackStatus { get; set; }
        
        [Newtonsoft.Json.JsonProperty("IsRetired", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? IsRetired { get; set; }
        
        bool global::LorroRix.StrategyEngine.ISe.Model.ISeLap.IsRetired => this.IsRetired ?? false;
        
        [Newtonsoft.Json.JsonProperty("IsRetiredLapNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? IsRetiredLapNumber { get; set; }
        
        int global::LorroRix.StrategyEngine.ISe.Model.ISeLap.IsRetiredLapNumber
        {
            get => this.IsRetiredLapNumber ?? -1;
        }
        
        
        protected bool IsRunning
        {
            get => this.InOuts?.IsRunning ?? false;
        }
        
        bool global::LorroRix.StrategyEngine.ISe.Model.ISeLap.IsRunning => this.IsRunning;
        
        [Newtonsoft.Json.JsonProperty("TyreLapCount", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? TyreLapCount { get; set; }
        
        [Newtonsoft.Json.JsonProperty("LapId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long? LapId { get; set; }
        
        [Newtonsoft.Json.JsonProperty("SessionId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long? SessionId { get; set; }
        
        [Newtonsoft.Json.JsonProperty("Stint", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? Stint { get; set; }
        
        [Newtonsoft.Json.JsonProperty("RelativeLapNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? RelativeLapNumber { get; set; }
        
        [Newtonsoft.Json.JsonProperty("Comment", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Comment { get; set; }
        
        [Newtonsoft.Json.JsonProperty("TrackTime", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? TrackTime { get; set; }
        
        [Newtonsoft.Json.JsonProperty("PitlaneTime", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? PitlaneTime { get; set; }
        
        [Newtonsoft.Json.JsonProperty("Sections", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.List<SectorTime>? Sections { get; set; }
        
        protected double PitInRacetime
        {
            get => (this.InOuts?.PitInRacetime ?? null) / 1000.0 ?? 0;
            set
            {
                if (this.InOuts != null)
                {
                    this.InOuts.PitInRacetime = value * 1000.0;
                }
            }
        }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeLap.PitInRacetime
        {
            get => this.PitInRacetime;
            set => this.PitInRacetime = value;
        }
        
        protected double PitOutRacetime
        {
            get => (this.InOuts?.PitOutRacetime ?? null) / 1000.0 ?? 0;
            set
            {
                if (this.InOuts != null)
                {
                    this.InOuts.PitOutRacetime = value * 1000.0;
                }
            }
        }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeLap.PitOutRacetime
        {
            get => this.PitOutRacetime;
            set => this.PitOutRacetime = value;
        }
        
        protected int NbPitStop
        {
            get => this.InOuts?.NbPitStop ?? this.NbPitstop ?? 0;
            set
            {
                this.NbPitstop = value;
                if (this.InOuts != null)
                {
                    this.InOuts.NbPitStop = value;
                }
            }
        }
        
        int global::LorroRix.StrategyEngine.ISe.Model.ISeLap.NbPitStop
        {
            get => this.NbPitStop;
            set => this.NbPitStop = value;
        }
        
        protected bool PowerModeAttackOn
        {
            get => this.InOuts?.PowerModeAttackOn ?? false;
            set
            {
                if (this.InOuts != null)
                {
                    this.InOuts.PowerModeAttackOn = value;
                }
            }
        }
        
        bool global::LorroRix.StrategyEngine.ISe.Model.ISeLap.PowerModeAttackOn
        {
            get => this.PowerModeAttackOn;
            set => this.PowerModeAttackOn = value;
        }
        
        protected double PowerModeAttackDuration
        {
            get => (this.InOuts?.PowerModeAttackDuration ?? null) / 1000 ?? 0;
            set
            {
                if (this.InOuts != null)
                {
                    this.InOuts.PowerModeAttackDuration = value * 1000.0;
                }
            }
        }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeLap.PowerModeAttackDuration
        {
            get => this.PowerModeAttackDuration;
            set => this.PowerModeAttackDuration = value;
        }
        
        protected bool PowerModeFanboostOn
        {
            get => this.InOuts?.PowerModeFanboostOn ?? false;
            set
            {
                if (this.InOuts != null)
                {
                    this.InOuts.PowerModeFanboostOn = value;
                }
            }
        }
        
        bool global::LorroRix.StrategyEngine.ISe.Model.ISeLap.PowerModeFanboostOn
        {
            get => this.PowerModeFanboostOn;
            set => this.PowerModeFanboostOn = value;
        }
        
        protected double PowerModeFanboostDuration
        {
            get => (this.InOuts?.PowerModeFanboostDuration ?? null) / 1000 ?? 0;
            set
            {
                if (this.InOuts != null)
                {
                    this.InOuts.PowerModeFanboostDuration = value * 1000.0;
                }
            }
        }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeLap.PowerModeFanboostDuration
        {
            get => this.PowerModeFanboostDuration;
            set => this.PowerModeFanboostDuration = value;
        }
        
        protected double PitTime
        {
            get => (this.InOuts?.PitTime ?? null) / 1000.0 ?? 0;
            set
            {
                if (this.InOuts != null)
                {
                    this.InOuts.PitTime = value * 1000.0;
                }
            }
        }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeLap.PitTime
        {
            get => this.PitTime;
            set => this.PitTime = value;
        }
        
        protected double PowerModeAttackPercentage
        {
            get => this.InOuts?.PowerModeAttackPercentage ?? 0;
            set
            {
                if (this.InOuts != null)
                {
                    this.InOuts.PowerModeAttackPercentage = value;
                }
            }
        }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeLap.PowerModeAttackPercentage
        {
            get => this.PowerModeAttackPercentage;
            set => this.PowerModeAttackPercentage = value;
        }
        
        protected double PowerModeFanboostPercentage
        {
            get => this.InOuts?.PowerModeFanboostPercentage ?? 0;
            set
            {
                if (this.InOuts != null)
                {
                    this.InOuts.PowerModeFanboostPercentage = value;
                }
            }
        }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeLap.PowerModeFanboostPercentage
        {
            get => this.PowerModeFanboostPercentage;
            set => this.PowerModeFanboostPercentage = value;
        }
        
        protected bool IsGreen
        {
            get => this.TrackStatus?.IsGreen ?? false;
        }
        
        bool global::LorroRix.StrategyEngine.ISe.Model.ISeLap.IsGreen => this.IsGreen;
        
        protected bool IsYellow
        {
            get => this.TrackStatus?.IsYellow ?? false;
        }
        
        bool global::LorroRix.StrategyEngine.ISe.Model.ISeLap.IsYellow => this.IsYellow;
        
        protected double PercentageYellow
        {
            get => this.TrackStatus?.PercentageYellow ?? 0;
        }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeLap.PercentageYellow => this.PercentageYellow;
        
        protected bool IsFCY
        {
            get => this.TrackStatus?.IsFCY ?? false;
        }
        
        bool global::LorroRix.StrategyEngine.ISe.Model.ISeLap.IsFCY => this.IsFCY;
        
        protected double PercentageFCY
        {
            get => this.TrackStatus?.PercentageFCY ?? 0;
        }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeLap.PercentageFCY => this.PercentageFCY;
        
        protected bool IsSlowZone
        {
            get => this.TrackStatus?.IsSlowZone ?? false;
        }
        
        bool global::LorroRix.StrategyEngine.ISe.Model.ISeLap.IsSlowZone => this.IsSlowZone;
        
        protected double PercentageSlowZone
        {
            get => this.TrackStatus?.PercentageSlowZone ?? 0;
        }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeLap.PercentageSlowZone => this.PercentageSlowZone;
        
        protected bool IsSafetyCar
        {
            get => this.TrackStatus?.IsSafetyCar ?? false;
        }
        
        bool global::LorroRix.StrategyEngine.ISe.Model.ISeLap.IsSafetyCar => this.IsSafetyCar;
        
        protected double PercentageSafetyCar
        {
            get => this.TrackStatus?.PercentageSafetyCar ?? 0;
        }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeLap.PercentageSafetyCar => this.PercentageSafetyCar;
        
        protected bool IsRed
        {
            get => this.TrackStatus?.IsRed ?? false;
        }
        
        bool global::LorroRix.StrategyEngine.ISe.Model.ISeLap.IsRed => this.IsRed;
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.6.3.0 (NJsonSchema v11.5.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class RaceParameters : LorroRix.StrategyEngine.ISe.Model.ISeRaceParameters
    {
        [Newtonsoft.Json.JsonProperty("CarId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long? CarId { get; set; }
        
        long global::LorroRix.StrategyEngine.ISe.Model.ISeRaceParameters.CarId
        {
            get => this.CarId ?? -1;
        }

        [Newtonsoft.Json.JsonProperty("LapTimeRef", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? LapTimeRef { get; set; }
        
        [Newtonsoft.Json.JsonProperty("LapTimeRefSource", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public RaceParametersLapTimeRefSource? LapTimeRefSource { get; set; }
        
        LorroRix.StrategyEngine.ISe.Model.ISeParameterSourceEnum global::LorroRix.StrategyEngine.ISe.Model.ISeRaceParameters.LapTimeRefSource
        {
            get
            {
                return this.LapTimeRefSource switch
                {
                    RaceParametersLapTimeRefSource.Car => LorroRix.StrategyEngine.ISe.Model.ISeParameterSourceEnum.Car,
                    RaceParametersLapTimeRefSource.Track => LorroRix.StrategyEngine.ISe.Model.ISeParameterSourceEnum.Track,
                    RaceParametersLapTimeRefSource.Class => LorroRix.StrategyEngine.ISe.Model.ISeParameterSourceEnum.Class,
                    _ => LorroRix.StrategyEngine.ISe.Model.ISeParameterSourceEnum.NotDefined,
                };
            }
        }

        [Newtonsoft.Json.JsonProperty("LapStint", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? LapStint { get; set; }
        
        [Newtonsoft.Json.JsonProperty("LapStintSource", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public RaceParametersLapStintSource? LapStintSource { get; set; }
        
        int global::LorroRix.StrategyEngine.ISe.Model.ISeRaceParameters.LapStint
        {
            get => this.LapStint ?? 0;
        }
        
        [Newtonsoft.Json.JsonProperty("PitStopTime", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? PitStopTime { get; set; }
        
        [Newtonsoft.Json.JsonProperty("PitStopTimeSource", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public RaceParametersPitStopTimeSource? PitStopTimeSource { get; set; }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeRaceParameters.PitStopTime
        {
            get => this.PitStopTime ?? 0;
        }
        
        [Newtonsoft.Json.JsonProperty("LastPitStopTime", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? LastPitStopTime { get; set; }
        
        [Newtonsoft.Json.JsonProperty("LastPitStopTimeSource", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public RaceParametersLastPitStopTimeSource? LastPitStopTimeSource { get; set; }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeRaceParameters.LastPitStopTime
        {
            get => this.LastPitStopTime ?? 0;
        }
        
        [Newtonsoft.Json.JsonProperty("StintDuration", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? StintDuration { get; set; }
        
        [Newtonsoft.Json.JsonProperty("StintDurationSource", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public RaceParametersStintDurationSource? StintDurationSource { get; set; }
        
        double global::LorroRix.StrategyEngine.ISe.Model.ISeRaceParameters.StintDuration
        {
            get => (this.StintDuration * 60) ?? 0;
        }
        
        [Newtonsoft.Json.JsonProperty("EndRaceMode", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? EndRaceMode { get; set; }
        
        [Newtonsoft.Json.JsonProperty("EndRaceModeSource", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public RaceParametersEndRaceModeSource? EndRaceModeSource { get; set; }
        
        bool global::LorroRix.StrategyEngine.ISe.Model.ISeRaceParameters.EndRaceMode
        {
            get => this.EndRaceMode ?? false;
        }

    }
}

using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Formatting = Newtonsoft.Json.Formatting;
using LorroRix.StrategyEngine.ISe.Model;
namespace LorroRix.Client.WebApiProxy.Model
{ 
    /// <summary>
    /// Per-car race settings sent to and from the web service, also exposed to the strategy engine
    /// through ISeRaceParameters. Every value is nullable here, and the explicit interface members
    /// at the bottom turn missing values into fixed defaults. Each setting has a matching source
    /// enum that records where the value came from.
    /// </summary>
    [DataContract]
    public class RaceParameters :  IEquatable<RaceParameters>, IValidatableObject , ISeRaceParameters
    {
        /// <summary>
        /// Defines LapTimeRefSource
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum LapTimeRefSourceEnum
        {
            /// <summary>
            /// Enum NotDefined for value: NotDefined
            /// </summary>
            [EnumMember(Value = "NotDefined")]
            NotDefined = 1,
            /// <summary>
            /// Enum Car for value: Car
            /// </summary>
            [EnumMember(Value = "Car")]
            Car = 2,
            /// <summary>
            /// Enum Class for value: Class
            /// </summary>
            [EnumMember(Value = "Class")]
            Class = 3,
            /// <summary>
            /// Enum Track for value: Track
            /// </summary>
            [EnumMember(Value = "Track")]
            Track = 4        }
        /// <summary>
        /// Gets or Sets LapTimeRefSource
        /// </summary>
        [DataMember(Name="LapTimeRefSource", EmitDefaultValue=false)]
        public LapTimeRefSourceEnum? LapTimeRefSource { get; set; }
        /// <summary>
        /// Defines LapStintSource
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum LapStintSourceEnum
        {
            /// <summary>
            /// Enum NotDefined for value: NotDefined
            /// </summary>
            [EnumMember(Value = "NotDefined")]
            NotDefined = 1,
            /// <summary>
            /// Enum Car for value: Car
            /// </summary>
            [EnumMember(Value = "Car")]
            Car = 2,
            /// <summary>
            /// Enum Class for value: Class
            /// </summary>
            [EnumMember(Value = "Class")]
            Class = 3,
            /// <summary>
            /// Enum Track for value: Track
            /// </summary>
            [EnumMember(Value = "Track")]
            Track = 4        }
        /// <summary>
        /// Gets or Sets LapStintSource
        /// </summary>
        [DataMember(Name="LapStintSource", EmitDefaultValue=false)]
        public LapStintSourceEnum? LapStintSource { get; set; }
        /// <summary>
        /// Defines PitStopTimeSource
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum PitStopTimeSourceEnum
        {
            /// <summary>
            /// Enum NotDefined for value: NotDefined
            /// </summary>
            [EnumMember(Value = "NotDefined")]
            NotDefined = 1,
            /// <summary>
            /// Enum Car for value: Car
            /// </summary>
            [EnumMember(Value = "Car")]
            Car = 2,
            /// <summary>
            /// Enum Class for value: Class
            /// </summary>
            [EnumMember(Value = "Class")]
            Class = 3,
            /// <summary>
            /// Enum Track for value: Track
            /// </summary>
            [EnumMember(Value = "Track")]
            Track = 4        }
        /// <summary>
        /// Gets or Sets PitStopTimeSource
        /// </summary>
        [DataMember(Name="PitStopTimeSource", EmitDefaultValue=false)]
        public PitStopTimeSourceEnum? PitStopTimeSource { get; set; }
        /// <summary>
        /// Defines LastPitStopTimeSource
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum LastPitStopTimeSourceEnum
        {
            /// <summary>
            /// Enum NotDefined for value: NotDefined
            /// </summary>
            [EnumMember(Value = "NotDefined")]
            NotDefined = 1,
            /// <summary>
            /// Enum Car for value: Car
            /// </summary>
            [EnumMember(Value = "Car")]
            Car = 2,
            /// <summary>
            /// Enum Class for value: Class
            /// </summary>
            [EnumMember(Value = "Class")]
            Class = 3,
            /// <summary>
            /// Enum Track for value: Track
            /// </summary>
            [EnumMember(Value = "Track")]
            Track = 4        }
        /// <summary>
        /// Gets or Sets LastPitStopTimeSource
        /// </summary>
        [DataMember(Name="LastPitStopTimeSource", EmitDefaultValue=false)]
        public LastPitStopTimeSourceEnum? LastPitStopTimeSource { get; set; }
        /// <summary>
        /// Defines StintDurationSource
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum StintDurationSourceEnum
        {
            /// <summary>
            /// Enum NotDefined for value: NotDefined
            /// </summary>
            [EnumMember(Value = "NotDefined")]
            NotDefined = 1,
            /// <summary>
            /// Enum Car for value: Car
            /// </summary>
            [EnumMember(Value = "Car")]
            Car = 2,
            /// <summary>
            /// Enum Class for value: Class
            /// </summary>
            [EnumMember(Value = "Class")]
            Class = 3,
            /// <summary>
            /// Enum Track for value: Track
            /// </summary>
            [EnumMember(Value = "Track")]
            Track = 4        }
        /// <summary>
        /// Gets or Sets StintDurationSource
        /// </summary>
        [DataMember(Name="StintDurationSource", EmitDefaultValue=false)]
        public StintDurationSourceEnum? StintDurationSource { get; set; }
        /// <summary>
        /// Defines EndRaceModeSource
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum EndRaceModeSourceEnum
        {
            /// <summary>
            /// Enum NotDefined for value: NotDefined
            /// </summary>
            [EnumMember(Value = "NotDefined")]
            NotDefined = 1,
            /// <summary>
            /// Enum Car for value: Car
            /// </summary>
            [EnumMember(Value = "Car")]
            Car = 2,
            /// <summary>
            /// Enum Class for value: Class
            /// </summary>
            [EnumMember(Value = "Class")]
            Class = 3,
            /// <summary>
            /// Enum Track for value: Track
            /// </summary>
            [EnumMember(Value = "Track")]
            Track = 4        }
        /// <summary>
        /// Gets or Sets EndRaceModeSource
        /// </summary>
        [DataMember(Name="EndRaceModeSource", EmitDefaultValue=false)]
        public EndRaceModeSourceEnum? EndRaceModeSource { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="RaceParameters" /> class.
        /// </summary>
        /// <param name="carId">carId.</param>
        /// <param name="lapTimeRef">lapTimeRef.</param>
        /// <param name="lapTimeRefSource">lapTimeRefSource.</param>
        /// <param name="lapStint">lapStint.</param>
        /// <param name="lapStintSource">lapStintSource.</param>
        /// <param name="pitStopTime">pitStopTime.</param>
        /// <param name="pitStopTimeSource">pitStopTimeSource.</param>
        /// <param name="lastPitStopTime">lastPitStopTime.</param>
        /// <param name="lastPitStopTimeSource">lastPitStopTimeSource.</param>
        /// <param name="stintDuration">stintDuration.</param>
        /// <param name="stintDurationSource">stintDurationSource.</param>
        /// <param name="endRaceMode">endRaceMode.</param>
        /// <param name="endRaceModeSource">endRaceModeSource.</param>
        public RaceParameters(long? carId = default(long?), double? lapTimeRef = default(double?), LapTimeRefSourceEnum? lapTimeRefSource = default(LapTimeRefSourceEnum?), int? lapStint = default(int?), LapStintSourceEnum? lapStintSource = default(LapStintSourceEnum?), double? pitStopTime = default(double?), PitStopTimeSourceEnum? pitStopTimeSource = default(PitStopTimeSourceEnum?), double? lastPitStopTime = default(double?), LastPitStopTimeSourceEnum? lastPitStopTimeSource = default(LastPitStopTimeSourceEnum?), int? stintDuration = default(int?), StintDurationSourceEnum? stintDurationSource = default(StintDurationSourceEnum?), bool? endRaceMode = default(bool?), EndRaceModeSourceEnum? endRaceModeSource = default(EndRaceModeSourceEnum?))
        {
            // No argument is checked, so any mix of nulls is accepted. Every parameter defaults to
            // null, which means "new RaceParameters()" gives an object with no values and no
            // sources.
            CarId = carId;
            LapTimeRef = lapTimeRef;
            LapTimeRefSource = lapTimeRefSource;
            LapStint = lapStint;
            LapStintSource = lapStintSource;
            PitStopTime = pitStopTime;
            PitStopTimeSource = pitStopTimeSource;
            LastPitStopTime = lastPitStopTime;
            LastPitStopTimeSource = lastPitStopTimeSource;
            StintDuration = stintDuration;
            StintDurationSource = stintDurationSource;
            EndRaceMode = endRaceMode;
            EndRaceModeSource = endRaceModeSource;
        }
        
        /// <summary>
        /// Gets or Sets CarId
        /// </summary>
        [DataMember(Name="CarId", EmitDefaultValue=false)]
        public long? CarId { get; set; }

        /// <summary>
        /// Gets or Sets LapTimeRef
        /// </summary>
        [DataMember(Name="LapTimeRef", EmitDefaultValue=false)]
        public double? LapTimeRef { get; set; }

        /// <summary>
        /// Gets or Sets LapStint
        /// </summary>
        [DataMember(Name="LapStint", EmitDefaultValue=false)]
        public int? LapStint { get; set; }

        /// <summary>
        /// Gets or Sets PitStopTime
        /// </summary>
        [DataMember(Name="PitStopTime", EmitDefaultValue=false)]
        public double? PitStopTime { get; set; }

        /// <summary>
        /// Gets or Sets LastPitStopTime
        /// </summary>
        [DataMember(Name="LastPitStopTime", EmitDefaultValue=false)]
        public double? LastPitStopTime { get; set; }

        /// <summary>
        /// Gets or Sets StintDuration
        /// </summary>
        [DataMember(Name="StintDuration", EmitDefaultValue=false)]
        public int? StintDuration { get; set; }

        /// <summary>
        /// Gets or Sets EndRaceMode
        /// </summary>
        [DataMember(Name="EndRaceMode", EmitDefaultValue=false)]
        public bool? EndRaceMode { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Null properties append nothing, so a missing value shows as an empty field after its
            // label. Enum values show by member name, such as "Car".
            var sb = new StringBuilder();
            sb.Append("class RaceParameters {\n");
            sb.Append("  CarId: ").Append(CarId).Append("\n");
            sb.Append("  LapTimeRef: ").Append(LapTimeRef).Append("\n");
            sb.Append("  LapTimeRefSource: ").Append(LapTimeRefSource).Append("\n");
            sb.Append("  LapStint: ").Append(LapStint).Append("\n");
            sb.Append("  LapStintSource: ").Append(LapStintSource).Append("\n");
            sb.Append("  PitStopTime: ").Append(PitStopTime).Append("\n");
            sb.Append("  PitStopTimeSource: ").Append(PitStopTimeSource).Append("\n");
            sb.Append("  LastPitStopTime: ").Append(LastPitStopTime).Append("\n");
            sb.Append("  LastPitStopTimeSource: ").Append(LastPitStopTimeSource).Append("\n");
            sb.Append("  StintDuration: ").Append(StintDuration).Append("\n");
            sb.Append("  StintDurationSource: ").Append(StintDurationSource).Append("\n");
            sb.Append("  EndRaceMode: ").Append(EndRaceMode).Append("\n");
            sb.Append("  EndRaceModeSource: ").Append(EndRaceModeSource).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // With DataContract and EmitDefaultValue=false, null properties are left out of the
            // JSON instead of being written as null. The source enums are written as their
            // EnumMember strings through StringEnumConverter.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // Any object that is not a RaceParameters, including null, becomes null after the cast
            // and so compares as not equal.
            return this.Equals(input as RaceParameters);
        }

        /// <summary>
        /// Returns true if RaceParameters instances are equal
        /// </summary>
        /// <param name="input">Instance of RaceParameters to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RaceParameters input)
        {
            if (input == null)
                return false;

            // Each field counts as equal when both sides are null, or when both hold the same
            // value. Equals also treats two NaN doubles as equal even though == does not. This
            // keeps the result consistent with GetHashCode, so equal objects land in the same hash
            // bucket.
            return 
                (
                    this.CarId == input.CarId ||
                    (this.CarId != null &&
                    this.CarId.Equals(input.CarId))
                ) && 
                (
                    this.LapTimeRef == input.LapTimeRef ||
                    (this.LapTimeRef != null &&
                    this.LapTimeRef.Equals(input.LapTimeRef))
                ) && 
                (
                    this.LapTimeRefSource == input.LapTimeRefSource ||
                    (this.LapTimeRefSource != null &&
                    this.LapTimeRefSource.Equals(input.LapTimeRefSource))
                ) && 
                (
                    this.LapStint == input.LapStint ||
                    (this.LapStint != null &&
                    this.LapStint.Equals(input.LapStint))
                ) && 
                (
                    this.LapStintSource == input.LapStintSource ||
                    (this.LapStintSource != null &&
                    this.LapStintSource.Equals(input.LapStintSource))
                ) && 
                (
                    this.PitStopTime == input.PitStopTime ||
                    (this.PitStopTime != null &&
                    this.PitStopTime.Equals(input.PitStopTime))
                ) && 
                (
                    this.PitStopTimeSource == input.PitStopTimeSource ||
                    (this.PitStopTimeSource != null &&
                    this.PitStopTimeSource.Equals(input.PitStopTimeSource))
                ) && 
                (
                    this.LastPitStopTime == input.LastPitStopTime ||
                    (this.LastPitStopTime != null &&
                    this.LastPitStopTime.Equals(input.LastPitStopTime))
                ) && 
                (
                    this.LastPitStopTimeSource == input.LastPitStopTimeSource ||
                    (this.LastPitStopTimeSource != null &&
                    this.LastPitStopTimeSource.Equals(input.LastPitStopTimeSource))
                ) && 
                (
                    this.StintDuration == input.StintDuration ||
                    (this.StintDuration != null &&
                    this.StintDuration.Equals(input.StintDuration))
                ) && 
                (
                    this.StintDurationSource == input.StintDurationSource ||
                    (this.StintDurationSource != null &&
                    this.StintDurationSource.Equals(input.StintDurationSource))
                ) && 
                (
                    this.EndRaceMode == input.EndRaceMode ||
                    (this.EndRaceMode != null &&
                    this.EndRaceMode.Equals(input.EndRaceMode))
                ) && 
                (
                    this.EndRaceModeSource == input.EndRaceModeSource ||
                    (this.EndRaceModeSource != null &&
                    this.EndRaceModeSource.Equals(input.EndRaceModeSource))
                )
            ;
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Null fields are skipped instead of adding a fixed value, and equal objects still
            // hash alike. All properties are mutable, so changing one on an instance already used
            // as a dictionary key or set member makes it impossible to find.
            unchecked // Overflow is fine, just wrap
            {
                // With every field null the result stays 41. With only CarId = 1 it is 41 * 59 + 1
                // = 2420.
                int hashCode = 41;

                if (this.CarId != null)
                    hashCode = hashCode * 59 + this.CarId.GetHashCode();

                if (this.LapTimeRef != null)
                    hashCode = hashCode * 59 + this.LapTimeRef.GetHashCode();

                if (this.LapTimeRefSource != null)
                    hashCode = hashCode * 59 + this.LapTimeRefSource.GetHashCode();

                if (this.LapStint != null)
                    hashCode = hashCode * 59 + this.LapStint.GetHashCode();

                if (this.LapStintSource != null)
                    hashCode = hashCode * 59 + this.LapStintSource.GetHashCode();

                if (this.PitStopTime != null)
                    hashCode = hashCode * 59 + this.PitStopTime.GetHashCode();

                if (this.PitStopTimeSource != null)
                    hashCode = hashCode * 59 + this.PitStopTimeSource.GetHashCode();

                if (this.LastPitStopTime != null)
                    hashCode = hashCode * 59 + this.LastPitStopTime.GetHashCode();

                if (this.LastPitStopTimeSource != null)
                    hashCode = hashCode * 59 + this.LastPitStopTimeSource.GetHashCode();

                if (this.StintDuration != null)
                    hashCode = hashCode * 59 + this.StintDuration.GetHashCode();

                if (this.StintDurationSource != null)
                    hashCode = hashCode * 59 + this.StintDurationSource.GetHashCode();

                if (this.EndRaceMode != null)
                    hashCode = hashCode * 59 + this.EndRaceMode.GetHashCode();

                if (this.EndRaceModeSource != null)
                    hashCode = hashCode * 59 + this.EndRaceModeSource.GetHashCode();

                return hashCode;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // No validation rules exist, so any combination of values, including all null, passes
            // data-annotation validation.
            yield break;
        }

        /// <summary>
        /// A missing CarId reaches the engine as -1, so engine code must not treat -1 as a real
        /// car.
        /// </summary>
        long ISeRaceParameters.CarId => CarId ?? -1;

        /// <summary>
        /// Both NotDefined and a null source map to None. The engine cannot tell an explicit
        /// NotDefined from a value that was never sent.
        /// </summary>
        ISeParameterSourceEnum ISeRaceParameters.LapTimeRefSource => (LapTimeRefSource) switch
        {
            LapTimeRefSourceEnum.Car => ISeParameterSourceEnum.Car,
            LapTimeRefSourceEnum.Class => ISeParameterSourceEnum.Class,
            LapTimeRefSourceEnum.Track => ISeParameterSourceEnum.Track,
            _ => ISeParameterSourceEnum.NotDefined
        };

        /// <summary>
        /// A missing LapStint becomes 0 laps. Engine code that divides by this value must handle
        /// zero.
        /// </summary>
        int ISeRaceParameters.LapStint => LapStint ?? 0;

        /// <summary>
        /// A missing PitStopTime becomes 0, which the engine cannot tell apart from a stop that
        /// takes no time.
        /// </summary>
        double ISeRaceParameters.PitStopTime => PitStopTime ?? 0;

        /// <summary>
        /// A missing LastPitStopTime becomes 0, which the engine cannot tell apart from a real zero
        /// value.
        /// </summary>
        double ISeRaceParameters.LastPitStopTime => LastPitStopTime ?? 0;

        /// <summary>
        /// The lifted multiplication keeps null as null, and ?? then turns it into 0. Otherwise the
        /// int is scaled by 60 before widening to double, so a StintDuration of 45 gives 2700. The
        /// multiplication is done in int, so very large inputs overflow before the conversion.
        /// </summary>
        double ISeRaceParameters.StintDuration => StintDuration * 60 ?? 0;

        /// <summary>
        /// A missing EndRaceMode reaches the engine as false.
        /// </summary>
        bool ISeRaceParameters.EndRaceMode => EndRaceMode ?? false;
    }
}

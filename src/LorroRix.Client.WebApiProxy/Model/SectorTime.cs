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
namespace LorroRix.Client.WebApiProxy.Model
{ 
    /// <summary>
    /// One sector timing entry for a car on a given lap. The public constructor requires every
    /// field, but the protected parameterless constructor is marked for JSON use. Deserialized
    /// instances therefore skip those checks and may hold nulls for fields that are absent from the
    /// payload.
    /// </summary>
    [DataContract]
    public class SectorTime :  IEquatable<SectorTime>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SectorTime" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected SectorTime() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="SectorTime" /> class.
        /// </summary>
        /// <param name="id">id (required).</param>
        /// <param name="carId">carId (required).</param>
        /// <param name="timeType">timeType (required).</param>
        /// <param name="lapNumber">lapNumber (required).</param>
        /// <param name="time">time (required).</param>
        /// <param name="passingTime">passingTime (required).</param>
        /// <param name="raceTime">raceTime (required).</param>
        public SectorTime(long? id = default(long?), long? carId = default(long?), int? timeType = default(int?), int? lapNumber = default(int?), double? time = default(double?), long? passingTime = default(long?), double? raceTime = default(double?))
        {
            // to ensure "id" is required (not null)
            if (id == null)
            {
                // The checks run in parameter order, and the first null argument throws, so the
                // message names only that field. Every parameter defaults to null, so calling the
                // constructor with no arguments always fails here on id.
                throw new System.IO.InvalidDataException("id is a required property for SectorTime and cannot be null");
            }
            else
            {
                // The null check only covers construction. The public setters still accept null
                // afterwards.
                this.Id = id;
            }
            // to ensure "carId" is required (not null)
            if (carId == null)
            {
                // A null carId is reported only once id has passed its check.
                throw new System.IO.InvalidDataException("carId is a required property for SectorTime and cannot be null");
            }
            else
            {
                this.CarId = carId;
            }
            // to ensure "timeType" is required (not null)
            if (timeType == null)
            {
                // A null timeType is reported only once id and carId have passed their checks.
                throw new System.IO.InvalidDataException("timeType is a required property for SectorTime and cannot be null");
            }
            else
            {
                this.TimeType = timeType;
            }
            // to ensure "lapNumber" is required (not null)
            if (lapNumber == null)
            {
                // A null lapNumber is reported only once the earlier fields have passed their
                // checks.
                throw new System.IO.InvalidDataException("lapNumber is a required property for SectorTime and cannot be null");
            }
            else
            {
                this.LapNumber = lapNumber;
            }
            // to ensure "time" is required (not null)
            if (time == null)
            {
                // A null time is reported only once the earlier fields have passed their checks.
                throw new System.IO.InvalidDataException("time is a required property for SectorTime and cannot be null");
            }
            else
            {
                this.Time = time;
            }
            // to ensure "passingTime" is required (not null)
            if (passingTime == null)
            {
                // A null passingTime is reported only once the earlier fields have passed their
                // checks.
                throw new System.IO.InvalidDataException("passingTime is a required property for SectorTime and cannot be null");
            }
            else
            {
                this.PassingTime = passingTime;
            }
            // to ensure "raceTime" is required (not null)
            if (raceTime == null)
            {
                // A null raceTime is the last field checked, so it is reported only when all the
                // others are present.
                throw new System.IO.InvalidDataException("raceTime is a required property for SectorTime and cannot be null");
            }
            else
            {
                this.RaceTime = raceTime;
            }
        }
        
        /// <summary>
        /// Gets or Sets Id
        /// </summary>
        [DataMember(Name="Id", EmitDefaultValue=false)]
        public long? Id { get; set; }

        /// <summary>
        /// Gets or Sets CarId
        /// </summary>
        [DataMember(Name="CarId", EmitDefaultValue=false)]
        public long? CarId { get; set; }

        /// <summary>
        /// Gets or Sets TimeType
        /// </summary>
        [DataMember(Name="TimeType", EmitDefaultValue=false)]
        public int? TimeType { get; set; }

        /// <summary>
        /// Gets or Sets LapNumber
        /// </summary>
        [DataMember(Name="LapNumber", EmitDefaultValue=false)]
        public int? LapNumber { get; set; }

        /// <summary>
        /// Gets or Sets Time
        /// </summary>
        [DataMember(Name="Time", EmitDefaultValue=false)]
        public double? Time { get; set; }

        /// <summary>
        /// Gets or Sets PassingTime
        /// </summary>
        [DataMember(Name="PassingTime", EmitDefaultValue=false)]
        public long? PassingTime { get; set; }

        /// <summary>
        /// Gets or Sets RaceTime
        /// </summary>
        [DataMember(Name="RaceTime", EmitDefaultValue=false)]
        public double? RaceTime { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Null properties, which are possible after deserialization or a setter call, show as
            // empty after their labels.
            var sb = new StringBuilder();
            sb.Append("class SectorTime {\n");
            sb.Append("  Id: ").Append(Id).Append("\n");
            sb.Append("  CarId: ").Append(CarId).Append("\n");
            sb.Append("  TimeType: ").Append(TimeType).Append("\n");
            sb.Append("  LapNumber: ").Append(LapNumber).Append("\n");
            sb.Append("  Time: ").Append(Time).Append("\n");
            sb.Append("  PassingTime: ").Append(PassingTime).Append("\n");
            sb.Append("  RaceTime: ").Append(RaceTime).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // EmitDefaultValue=false leaves null properties out of the JSON entirely. A round trip
            // through the protected constructor then keeps them null without any error.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // Any object that is not a SectorTime, including null, becomes null after the cast and
            // so compares as not equal.
            return this.Equals(input as SectorTime);
        }

        /// <summary>
        /// Returns true if SectorTime instances are equal
        /// </summary>
        /// <param name="input">Instance of SectorTime to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(SectorTime input)
        {
            if (input == null)
                return false;

            // All seven fields take part, Id included, so two entries with the same timing data
            // but different Ids are not equal. Both-null counts as equal, and NaN times compare
            // equal through Equals.
            return 
                (
                    this.Id == input.Id ||
                    (this.Id != null &&
                    this.Id.Equals(input.Id))
                ) && 
                (
                    this.CarId == input.CarId ||
                    (this.CarId != null &&
                    this.CarId.Equals(input.CarId))
                ) && 
                (
                    this.TimeType == input.TimeType ||
                    (this.TimeType != null &&
                    this.TimeType.Equals(input.TimeType))
                ) && 
                (
                    this.LapNumber == input.LapNumber ||
                    (this.LapNumber != null &&
                    this.LapNumber.Equals(input.LapNumber))
                ) && 
                (
                    this.Time == input.Time ||
                    (this.Time != null &&
                    this.Time.Equals(input.Time))
                ) && 
                (
                    this.PassingTime == input.PassingTime ||
                    (this.PassingTime != null &&
                    this.PassingTime.Equals(input.PassingTime))
                ) && 
                (
                    this.RaceTime == input.RaceTime ||
                    (this.RaceTime != null &&
                    this.RaceTime.Equals(input.RaceTime))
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
            // hash alike. The properties are mutable, so changing one after the instance is used
            // as a hash key makes it impossible to find.
            unchecked // Overflow is fine, just wrap
            {
                // With every field null the result is 41. With only Id = 1 it is 41 * 59 + 1 =
                // 2420, and each further non-null field multiplies by 59 again before adding its
                // own hash.
                int hashCode = 41;
                if (this.Id != null)
                    hashCode = hashCode * 59 + this.Id.GetHashCode();

                if (this.CarId != null)
                    hashCode = hashCode * 59 + this.CarId.GetHashCode();

                if (this.TimeType != null)
                    hashCode = hashCode * 59 + this.TimeType.GetHashCode();

                if (this.LapNumber != null)
                    hashCode = hashCode * 59 + this.LapNumber.GetHashCode();

                if (this.Time != null)
                    hashCode = hashCode * 59 + this.Time.GetHashCode();

                if (this.PassingTime != null)
                    hashCode = hashCode * 59 + this.PassingTime.GetHashCode();

                if (this.RaceTime != null)
                    hashCode = hashCode * 59 + this.RaceTime.GetHashCode();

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
            // No validation rules exist. Nulls left by deserialization are not reported here, even
            // though the public constructor rejects them.
            yield break;
        }
    }
}

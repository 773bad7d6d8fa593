/*
 * Holds one pit record of fifteen nullable values, keyed by CarId and LapNumber, and converts it
 * to and from text. The public constructor insists on those two keys. The protected parameterless
 * one is marked for Json.NET, so deserialized objects skip that check. ToString, ToJson, Equals
 * and GetHashCode all walk the same fields in the same order. Because every property stays
 * publicly settable, equality and hashing reflect whatever values are present when they are
 * called. Object validation reports nothing.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace LorroRix.Client.WebApiProxy.Model
{
    /// <summary>
    /// DataContract together with the DataMember attributes below fixes the serialized names, which
    /// here match the property names. EmitDefaultValue=false makes serializers that honour these
    /// attributes, Json.NET included, leave out properties whose value is null.
    /// </summary>
    [DataContract]
    public class PitInfo :  IEquatable<PitInfo>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PitInfo" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected PitInfo() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="PitInfo" /> class.
        /// </summary>
        /// <param name="carId">carId (required).</param>
        /// <param name="lapNumber">lapNumber (required).</param>
        /// <param name="isRunning">isRunning.</param>
        /// <param name="pitInRacetime">pitInRacetime.</param>
        /// <param name="pitOutRacetime">pitOutRacetime.</param>
        /// <param name="nbPitStop">nbPitStop.</param>
        /// <param name="isSpecialLap">isSpecialLap.</param>
        /// <param name="nbSpecialLap">nbSpecialLap.</param>
        /// <param name="powerModeAttackOn">powerModeAttackOn.</param>
        /// <param name="powerModeAttackDuration">powerModeAttackDuration.</param>
        /// <param name="powerModeFanboostOn">powerModeFanboostOn.</param>
        /// <param name="powerModeFanboostDuration">powerModeFanboostDuration.</param>
        /// <param name="pitTime">pitTime.</param>
        /// <param name="powerModeAttackPercentage">powerModeAttackPercentage.</param>
        /// <param name="powerModeFanboostPercentage">powerModeFanboostPercentage.</param>
        public PitInfo(long? carId = default, int? lapNumber = default, bool? isRunning = default, double? pitInRacetime = default, double? pitOutRacetime = default, int? nbPitStop = default, bool? isSpecialLap = default, int? nbSpecialLap = default, bool? powerModeAttackOn = default, double? powerModeAttackDuration = default, bool? powerModeFanboostOn = default, double? powerModeFanboostDuration = default, double? pitTime = default, double? powerModeAttackPercentage = default, double? powerModeFanboostPercentage = default)
        {
            // to ensure "carId" is required (not null)
            if (carId == null)
            {
                // This is System.IO.InvalidDataException, not an argument exception, so callers
                // must catch this type. Every parameter defaults to null, so a no-argument new
                // PitInfo() from outside the class binds to this constructor, because the
                // protected one is not accessible there. That call throws here. Json.NET uses the
                // protected constructor instead, so a payload without CarId still produces an
                // object whose CarId is null.
                throw new InvalidDataException("carId is a required property for PitInfo and cannot be null");
            }
            else
            {
                // CarId is checked before LapNumber, so when both are null the exception names
                // carId.
                this.CarId = carId;
            }
            // to ensure "lapNumber" is required (not null)
            if (lapNumber == null)
            {
                throw new InvalidDataException("lapNumber is a required property for PitInfo and cannot be null");
            }
            else
            {
                // The check only guards construction. The setter is public, so LapNumber, like
                // CarId, can later be set back to null.
                this.LapNumber = lapNumber;
            }
            // The optional values are copied without any checks. Null stays null, and values such
            // as a negative NbPitStop or a PitOutRacetime earlier than PitInRacetime are accepted
            // as given.
            this.IsRunning = isRunning;
            this.PitInRacetime = pitInRacetime;
            this.PitOutRacetime = pitOutRacetime;
            this.NbPitStop = nbPitStop;
            this.IsSpecialLap = isSpecialLap;
            this.NbSpecialLap = nbSpecialLap;
            this.PowerModeAttackOn = powerModeAttackOn;
            this.PowerModeAttackDuration = powerModeAttackDuration;
            this.PowerModeFanboostOn = powerModeFanboostOn;
            this.PowerModeFanboostDuration = powerModeFanboostDuration;
            this.PitTime = pitTime;
            this.PowerModeAttackPercentage = powerModeAttackPercentage;
            this.PowerModeFanboostPercentage = powerModeFanboostPercentage;
        }
        
        /// <summary>
        /// Gets or Sets CarId
        /// </summary>
        [DataMember(Name="CarId", EmitDefaultValue=false)]
        public long? CarId { get; set; }

        /// <summary>
        /// Gets or Sets LapNumber
        /// </summary>
        [DataMember(Name="LapNumber", EmitDefaultValue=false)]
        public int? LapNumber { get; set; }

        /// <summary>
        /// Gets or Sets IsRunning
        /// </summary>
        [DataMember(Name="IsRunning", EmitDefaultValue=false)]
        public bool? IsRunning { get; set; }

        /// <summary>
        /// Gets or Sets PitInRacetime
        /// </summary>
        [DataMember(Name="PitInRacetime", EmitDefaultValue=false)]
        public double? PitInRacetime { get; set; }

        /// <summary>
        /// Gets or Sets PitOutRacetime
        /// </summary>
        [DataMember(Name="PitOutRacetime", EmitDefaultValue=false)]
        public double? PitOutRacetime { get; set; }

        /// <summary>
        /// Gets or Sets NbPitStop
        /// </summary>
        [DataMember(Name="NbPitStop", EmitDefaultValue=false)]
        public int? NbPitStop { get; set; }

        /// <summary>
        /// Gets or Sets IsSpecialLap
        /// </summary>
        [DataMember(Name="IsSpecialLap", EmitDefaultValue=false)]
        public bool? IsSpecialLap { get; set; }

        /// <summary>
        /// Gets or Sets NbSpecialLap
        /// </summary>
        [DataMember(Name="NbSpecialLap", EmitDefaultValue=false)]
        public int? NbSpecialLap { get; set; }

        /// <summary>
        /// Gets or Sets PowerModeAttackOn
        /// </summary>
        [DataMember(Name="PowerModeAttackOn", EmitDefaultValue=false)]
        public bool? PowerModeAttackOn { get; set; }

        /// <summary>
        /// Gets or Sets PowerModeAttackDuration
        /// </summary>
        [DataMember(Name="PowerModeAttackDuration", EmitDefaultValue=false)]
        public double? PowerModeAttackDuration { get; set; }

        /// <summary>
        /// Gets or Sets PowerModeFanboostOn
        /// </summary>
        [DataMember(Name="PowerModeFanboostOn", EmitDefaultValue=false)]
        public bool? PowerModeFanboostOn { get; set; }

        /// <summary>
        /// Gets or Sets PowerModeFanboostDuration
        /// </summary>
        [DataMember(Name="PowerModeFanboostDuration", EmitDefaultValue=false)]
        public double? PowerModeFanboostDuration { get; set; }

        /// <summary>
        /// Gets or Sets PitTime
        /// </summary>
        [DataMember(Name="PitTime", EmitDefaultValue=false)]
        public double? PitTime { get; set; }

        /// <summary>
        /// Gets or Sets PowerModeAttackPercentage
        /// </summary>
        [DataMember(Name="PowerModeAttackPercentage", EmitDefaultValue=false)]
        public double? PowerModeAttackPercentage { get; set; }

        /// <summary>
        /// Gets or Sets PowerModeFanboostPercentage
        /// </summary>
        [DataMember(Name="PowerModeFanboostPercentage", EmitDefaultValue=false)]
        public double? PowerModeFanboostPercentage { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Each value goes through StringBuilder.Append(object). A null nullable appends
            // nothing, so the line reads "  CarId: " with an empty value. A set value uses its own
            // ToString under the current culture, so a PitTime of 12.5 may print as "12,5" on some
            // machines.
            StringBuilder sb = new StringBuilder();
            // The result is a multi-line text block meant for reading, not parsing. It opens with
            // the class name, then has one indented "Name: value" line per property in declaration
            // order.
            sb.Append("class PitInfo {\n");
            sb.Append("  CarId: ").Append(CarId).Append("\n");
            sb.Append("  LapNumber: ").Append(LapNumber).Append("\n");
            sb.Append("  IsRunning: ").Append(IsRunning).Append("\n");
            sb.Append("  PitInRacetime: ").Append(PitInRacetime).Append("\n");
            sb.Append("  PitOutRacetime: ").Append(PitOutRacetime).Append("\n");
            sb.Append("  NbPitStop: ").Append(NbPitStop).Append("\n");
            sb.Append("  IsSpecialLap: ").Append(IsSpecialLap).Append("\n");
            sb.Append("  NbSpecialLap: ").Append(NbSpecialLap).Append("\n");
            sb.Append("  PowerModeAttackOn: ").Append(PowerModeAttackOn).Append("\n");
            sb.Append("  PowerModeAttackDuration: ").Append(PowerModeAttackDuration).Append("\n");
            sb.Append("  PowerModeFanboostOn: ").Append(PowerModeFanboostOn).Append("\n");
            sb.Append("  PowerModeFanboostDuration: ").Append(PowerModeFanboostDuration).Append("\n");
            sb.Append("  PitTime: ").Append(PitTime).Append("\n");
            sb.Append("  PowerModeAttackPercentage: ").Append(PowerModeAttackPercentage).Append("\n");
            sb.Append("  PowerModeFanboostPercentage: ").Append(PowerModeFanboostPercentage).Append("\n");
            // The closing brace line also ends with a newline, so the returned string always ends
            // in "\n".
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // The object is serialized with indentation. Under the DataMember settings above, null
            // properties are omitted, so an object with only CarId 7 and LapNumber 3 set yields
            // just those two members. The method is virtual, so derived types may change the
            // output.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The "as" cast turns null and any object that is not a PitInfo into null, which the
            // typed overload below treats as unequal. An instance of a derived type is compared by
            // these fields alone.
            return this.Equals(input as PitInfo);
        }

        /// <summary>
        /// Returns true if PitInfo instances are equal
        /// </summary>
        /// <param name="input">Instance of PitInfo to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(PitInfo input)
        {
            // A null argument is never equal. The typed overload needs this guard because it is
            // public and can be called directly.
            if (input == null)
                return false;

            // Each field pair matches when == on the nullables is true, which covers both-null and
            // same-value pairs, or when Equals on a non-null left value accepts the right one. If
            // exactly one side is null, both tests fail. The second test matters for double
            // fields. NaN == NaN is false, but Nullable<double>.Equals on two NaNs is true, so two
            // records whose PitTime is NaN still compare equal.
            return 
                (
                    this.CarId == input.CarId ||
                    (this.CarId != null &&
                    this.CarId.Equals(input.CarId))
                ) && 
                (
                    this.LapNumber == input.LapNumber ||
                    (this.LapNumber != null &&
                    this.LapNumber.Equals(input.LapNumber))
                ) && 
                (
                    this.IsRunning == input.IsRunning ||
                    (this.IsRunning != null &&
                    this.IsRunning.Equals(input.IsRunning))
                ) && 
                (
                    this.PitInRacetime == input.PitInRacetime ||
                    (this.PitInRacetime != null &&
                    this.PitInRacetime.Equals(input.PitInRacetime))
                ) && 
                (
                    this.PitOutRacetime == input.PitOutRacetime ||
                    (this.PitOutRacetime != null &&
                    this.PitOutRacetime.Equals(input.PitOutRacetime))
                ) && 
                (
                    this.NbPitStop == input.NbPitStop ||
                    (this.NbPitStop != null &&
                    this.NbPitStop.Equals(input.NbPitStop))
                ) && 
                (
                    this.IsSpecialLap == input.IsSpecialLap ||
                    (this.IsSpecialLap != null &&
                    this.IsSpecialLap.Equals(input.IsSpecialLap))
                ) && 
                (
                    this.NbSpecialLap == input.NbSpecialLap ||
                    (this.NbSpecialLap != null &&
                    this.NbSpecialLap.Equals(input.NbSpecialLap))
                ) && 
                (
                    this.PowerModeAttackOn == input.PowerModeAttackOn ||
                    (this.PowerModeAttackOn != null &&
                    this.PowerModeAttackOn.Equals(input.PowerModeAttackOn))
                ) && 
                (
                    this.PowerModeAttackDuration == input.PowerModeAttackDuration ||
                    (this.PowerModeAttackDuration != null &&
                    this.PowerModeAttackDuration.Equals(input.PowerModeAttackDuration))
                ) && 
                (
                    this.PowerModeFanboostOn == input.PowerModeFanboostOn ||
                    (this.PowerModeFanboostOn != null &&
                    this.PowerModeFanboostOn.Equals(input.PowerModeFanboostOn))
                ) && 
                (
                    this.PowerModeFanboostDuration == input.PowerModeFanboostDuration ||
                    (this.PowerModeFanboostDuration != null &&
                    this.PowerModeFanboostDuration.Equals(input.PowerModeFanboostDuration))
                ) && 
                (
                    this.PitTime == input.PitTime ||
                    (this.PitTime != null &&
                    this.PitTime.Equals(input.PitTime))
                ) && 
                (
                    this.PowerModeAttackPercentage == input.PowerModeAttackPercentage ||
                    (this.PowerModeAttackPercentage != null &&
                    this.PowerModeAttackPercentage.Equals(input.PowerModeAttackPercentage))
                ) && 
                (
                    this.PowerModeFanboostPercentage == input.PowerModeFanboostPercentage ||
                    (this.PowerModeFanboostPercentage != null &&
                    this.PowerModeFanboostPercentage.Equals(input.PowerModeFanboostPercentage))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Arithmetic wraps instead of throwing, so the running product can exceed int range
            // when many fields are set without raising an OverflowException.
            unchecked // Overflow is fine, just wrap
            {
                // The seed is 41, and each non-null field multiplies the running value by 59
                // before adding its own hash. Null fields are skipped, so they do not shift the
                // value. With only CarId 7 set, the result is 41 * 59 + 7 = 2426.
                int hashCode = 41;
                // Equal objects have the same null pattern and equal values, so they always get
                // the same hash. Unequal objects can still collide. CarId 5 alone and LapNumber 5
                // alone both give 2424, since long 5 and int 5 both hash to 5.
                if (this.CarId != null)
                    hashCode = hashCode * 59 + this.CarId.GetHashCode();
                if (this.LapNumber != null)
                    hashCode = hashCode * 59 + this.LapNumber.GetHashCode();
                if (this.IsRunning != null)
                    hashCode = hashCode * 59 + this.IsRunning.GetHashCode();
                if (this.PitInRacetime != null)
                    hashCode = hashCode * 59 + this.PitInRacetime.GetHashCode();
                if (this.PitOutRacetime != null)
                    hashCode = hashCode * 59 + this.PitOutRacetime.GetHashCode();
                if (this.NbPitStop != null)
                    hashCode = hashCode * 59 + this.NbPitStop.GetHashCode();
                if (this.IsSpecialLap != null)
                    hashCode = hashCode * 59 + this.IsSpecialLap.GetHashCode();
                if (this.NbSpecialLap != null)
                    hashCode = hashCode * 59 + this.NbSpecialLap.GetHashCode();
                if (this.PowerModeAttackOn != null)
                    hashCode = hashCode * 59 + this.PowerModeAttackOn.GetHashCode();
                if (this.PowerModeAttackDuration != null)
                    hashCode = hashCode * 59 + this.PowerModeAttackDuration.GetHashCode();
                if (this.PowerModeFanboostOn != null)
                    hashCode = hashCode * 59 + this.PowerModeFanboostOn.GetHashCode();
                if (this.PowerModeFanboostDuration != null)
                    hashCode = hashCode * 59 + this.PowerModeFanboostDuration.GetHashCode();
                if (this.PitTime != null)
                    hashCode = hashCode * 59 + this.PitTime.GetHashCode();
                if (this.PowerModeAttackPercentage != null)
                    hashCode = hashCode * 59 + this.PowerModeAttackPercentage.GetHashCode();
                // All properties feed the hash and all are mutable. Changing any of them after an
                // instance is used as a dictionary key or set member changes its hash, and the
                // instance can no longer be found.
                if (this.PowerModeFanboostPercentage != null)
                    hashCode = hashCode * 59 + this.PowerModeFanboostPercentage.GetHashCode();
                // The value depends only on the fields' current values, not on object identity.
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
            // The sequence is always empty, so Validator.TryValidateObject finds no object-level
            // errors here. The required CarId and LapNumber are not rechecked, so a deserialized
            // record with them missing still passes this step.
            yield break;
        }
    }
}

/*
 * Holds the figures for one stint as twenty nullable properties: lap-time statistics, lap counts,
 * start time and duration, flags, driver, car and session identifiers and display strings. Every
 * property defaults to null, and the DataContract and DataMember attributes fix the wire names and
 * leave out values that are null. ToJson serializes through Newtonsoft.Json, while ToString gives
 * a plain multi-line dump for debugging. Equals and GetHashCode both walk all twenty properties,
 * comparing by value and treating two nulls as a match, so instances can act as set members or
 * dictionary keys. Validate reports no errors, and no call order is required.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.ComponentModel.DataAnnotations;

namespace LorroRix.Client.WebApiProxy.Model
{
    /// <summary>
    /// Stint
    /// </summary>
    [DataContract]
        public class Stint : IEquatable<Stint>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Stint" /> class.
        /// </summary>
        public Stint(double? averageLaptime = default(double?), int? validLapCount = default(int?), int? lapCount = default(int?), double? medianLaptime = default(double?), double? deviationLaptime = default(double?), double? minLaptime = default(double?), double? maxLaptime = default(double?), int? stintNumber = default(int?), double? stintStartTime = default(double?), long? stintStartPassingtime = default(long?), double? stintDuration = default(double?), long? driverId = default(long?), int? driverStintCount = default(int?), bool? isCurrentStint = default(bool?), bool? isExtrapolatedStint = default(bool?), long? carId = default(long?), long? sessionId = default(long?), string carNumber = default(string), string driverName = default(string), string driverShortName = default(string))
        {
            // Each argument is stored exactly as given, with no range or consistency check, so a
            // caller may pass a ValidLapCount larger than LapCount or a MinLaptime above
            // MaxLaptime and both are kept. Calling new Stint() with no arguments leaves every
            // property null.
            this.AverageLaptime = averageLaptime;
            this.ValidLapCount = validLapCount;
            this.LapCount = lapCount;
            this.MedianLaptime = medianLaptime;
            this.DeviationLaptime = deviationLaptime;
            this.MinLaptime = minLaptime;
            this.MaxLaptime = maxLaptime;
            this.StintNumber = stintNumber;
            this.StintStartTime = stintStartTime;
            // StintStartPassingtime is a long and StintStartTime a double; the two are stored
            // independently and nothing here converts one into the other or checks that they
            // agree.
            this.StintStartPassingtime = stintStartPassingtime;
            this.StintDuration = stintDuration;
            this.DriverId = driverId;
            this.DriverStintCount = driverStintCount;
            this.IsCurrentStint = isCurrentStint;
            this.IsExtrapolatedStint = isExtrapolatedStint;
            this.CarId = carId;
            this.SessionId = sessionId;
            // Strings are kept by reference. A null string, like any null property here, means the
            // value is absent and is omitted when the object is serialized.
            this.CarNumber = carNumber;
            this.DriverName = driverName;
            this.DriverShortName = driverShortName;
        }
        
        /// <summary>
        /// Gets or Sets AverageLaptime
        /// </summary>
        [DataMember(Name="AverageLaptime", EmitDefaultValue=false)]
        public double? AverageLaptime { get; set; }

        /// <summary>
        /// Gets or Sets ValidLapCount
        /// </summary>
        [DataMember(Name="ValidLapCount", EmitDefaultValue=false)]
        public int? ValidLapCount { get; set; }

        /// <summary>
        /// Gets or Sets LapCount
        /// </summary>
        [DataMember(Name="LapCount", EmitDefaultValue=false)]
        public int? LapCount { get; set; }

        /// <summary>
        /// Gets or Sets MedianLaptime
        /// </summary>
        [DataMember(Name="MedianLaptime", EmitDefaultValue=false)]
        public double? MedianLaptime { get; set; }

        /// <summary>
        /// Gets or Sets DeviationLaptime
        /// </summary>
        [DataMember(Name="DeviationLaptime", EmitDefaultValue=false)]
        public double? DeviationLaptime { get; set; }

        /// <summary>
        /// Gets or Sets MinLaptime
        /// </summary>
        [DataMember(Name="MinLaptime", EmitDefaultValue=false)]
        public double? MinLaptime { get; set; }

        /// <summary>
        /// Gets or Sets MaxLaptime
        /// </summary>
        [DataMember(Name="MaxLaptime", EmitDefaultValue=false)]
        public double? MaxLaptime { get; set; }

        /// <summary>
        /// Gets or Sets StintNumber
        /// </summary>
        [DataMember(Name="StintNumber", EmitDefaultValue=false)]
        public int? StintNumber { get; set; }

        /// <summary>
        /// Gets or Sets StintStartTime
        /// </summary>
        [DataMember(Name="StintStartTime", EmitDefaultValue=false)]
        public double? StintStartTime { get; set; }

        /// <summary>
        /// Gets or Sets StintStartPassingtime
        /// </summary>
        [DataMember(Name="StintStartPassingtime", EmitDefaultValue=false)]
        public long? StintStartPassingtime { get; set; }

        /// <summary>
        /// Gets or Sets StintDuration
        /// </summary>
        [DataMember(Name="StintDuration", EmitDefaultValue=false)]
        public double? StintDuration { get; set; }

        /// <summary>
        /// Gets or Sets DriverId
        /// </summary>
        [DataMember(Name="DriverId", EmitDefaultValue=false)]
        public long? DriverId { get; set; }

        /// <summary>
        /// Gets or Sets DriverStintCount
        /// </summary>
        [DataMember(Name="DriverStintCount", EmitDefaultValue=false)]
        public int? DriverStintCount { get; set; }

        /// <summary>
        /// Gets or Sets IsCurrentStint
        /// </summary>
        [DataMember(Name="IsCurrentStint", EmitDefaultValue=false)]
        public bool? IsCurrentStint { get; set; }

        /// <summary>
        /// Gets or Sets IsExtrapolatedStint
        /// </summary>
        [DataMember(Name="IsExtrapolatedStint", EmitDefaultValue=false)]
        public bool? IsExtrapolatedStint { get; set; }

        /// <summary>
        /// Gets or Sets CarId
        /// </summary>
        [DataMember(Name="CarId", EmitDefaultValue=false)]
        public long? CarId { get; set; }

        /// <summary>
        /// Gets or Sets SessionId
        /// </summary>
        [DataMember(Name="SessionId", EmitDefaultValue=false)]
        public long? SessionId { get; set; }

        /// <summary>
        /// Gets or Sets CarNumber
        /// </summary>
        [DataMember(Name="CarNumber", EmitDefaultValue=false)]
        public string CarNumber { get; set; }

        /// <summary>
        /// Gets or Sets DriverName
        /// </summary>
        [DataMember(Name="DriverName", EmitDefaultValue=false)]
        public string DriverName { get; set; }

        /// <summary>
        /// Gets or Sets DriverShortName
        /// </summary>
        [DataMember(Name="DriverShortName", EmitDefaultValue=false)]
        public string DriverShortName { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Builds the dump with one line per property, in declaration order, wrapped in "class
            // Stint {" and "}" lines so that nested output stays readable.
            StringBuilder sb = new StringBuilder();
            sb.Append("class Stint {\n");
            // A null nullable value boxes to null and StringBuilder appends nothing for it, so an
            // absent AverageLaptime prints as "AverageLaptime: " with an empty value. Doubles are
            // formatted with the current culture, so 81.5 may appear as 81,5.
            sb.Append("  AverageLaptime: ").Append(AverageLaptime).Append("\n");
            sb.Append("  ValidLapCount: ").Append(ValidLapCount).Append("\n");
            sb.Append("  LapCount: ").Append(LapCount).Append("\n");
            sb.Append("  MedianLaptime: ").Append(MedianLaptime).Append("\n");
            sb.Append("  DeviationLaptime: ").Append(DeviationLaptime).Append("\n");
            sb.Append("  MinLaptime: ").Append(MinLaptime).Append("\n");
            sb.Append("  MaxLaptime: ").Append(MaxLaptime).Append("\n");
            sb.Append("  StintNumber: ").Append(StintNumber).Append("\n");
            sb.Append("  StintStartTime: ").Append(StintStartTime).Append("\n");
            sb.Append("  StintStartPassingtime: ").Append(StintStartPassingtime).Append("\n");
            sb.Append("  StintDuration: ").Append(StintDuration).Append("\n");
            sb.Append("  DriverId: ").Append(DriverId).Append("\n");
            sb.Append("  DriverStintCount: ").Append(DriverStintCount).Append("\n");
            // Booleans print as True or False and a null flag prints as an empty value, so null
            // and false stay distinguishable in the dump.
            sb.Append("  IsCurrentStint: ").Append(IsCurrentStint).Append("\n");
            sb.Append("  IsExtrapolatedStint: ").Append(IsExtrapolatedStint).Append("\n");
            sb.Append("  CarId: ").Append(CarId).Append("\n");
            sb.Append("  SessionId: ").Append(SessionId).Append("\n");
            // Strings are written raw, without quotes or escaping, so a name that contains a
            // newline breaks the one-line-per-property layout.
            sb.Append("  CarNumber: ").Append(CarNumber).Append("\n");
            sb.Append("  DriverName: ").Append(DriverName).Append("\n");
            sb.Append("  DriverShortName: ").Append(DriverShortName).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Newtonsoft.Json honours the DataMember names and EmitDefaultValue=false, so
            // properties that are null are left out of the indented output rather than written as
            // null. Because the method is virtual, a subclass can change the format.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The as cast yields null for a null argument or for any object that is not a Stint.
            // The typed overload returns false for null, so comparing with another type returns
            // false instead of throwing.
            return this.Equals(input as Stint);
        }

        /// <summary>
        /// Returns true if Stint instances are equal
        /// </summary>
        /// <param name="input">Instance of Stint to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(Stint input)
        {
            // A null argument is never equal. Any non-null instance, including this one, goes on
            // to the property-by-property checks.
            if (input == null)
                return false;

            // Each clause first uses the lifted == operator, which is true when both sides are
            // null or both hold equal values. The Equals fallback then covers cases == misses. For
            // example, with MinLaptime set to double.NaN on both sides, == gives false but
            // Nullable<double>.Equals gives true, so the two objects still compare equal. If this
            // side is null and the other is not, both parts of the clause are false. Strings
            // compare ordinally and case-sensitively, so "Car 7" and "car 7" differ.
            return 
                (
                    this.AverageLaptime == input.AverageLaptime ||
                    (this.AverageLaptime != null &&
                    this.AverageLaptime.Equals(input.AverageLaptime))
                ) && 
                (
                    this.ValidLapCount == input.ValidLapCount ||
                    (this.ValidLapCount != null &&
                    this.ValidLapCount.Equals(input.ValidLapCount))
                ) && 
                (
                    this.LapCount == input.LapCount ||
                    (this.LapCount != null &&
                    this.LapCount.Equals(input.LapCount))
                ) && 
                (
                    this.MedianLaptime == input.MedianLaptime ||
                    (this.MedianLaptime != null &&
                    this.MedianLaptime.Equals(input.MedianLaptime))
                ) && 
                (
                    this.DeviationLaptime == input.DeviationLaptime ||
                    (this.DeviationLaptime != null &&
                    this.DeviationLaptime.Equals(input.DeviationLaptime))
                ) && 
                (
                    this.MinLaptime == input.MinLaptime ||
                    (this.MinLaptime != null &&
                    this.MinLaptime.Equals(input.MinLaptime))
                ) && 
                (
                    this.MaxLaptime == input.MaxLaptime ||
                    (this.MaxLaptime != null &&
                    this.MaxLaptime.Equals(input.MaxLaptime))
                ) && 
                (
                    this.StintNumber == input.StintNumber ||
                    (this.StintNumber != null &&
                    this.StintNumber.Equals(input.StintNumber))
                ) && 
                (
                    this.StintStartTime == input.StintStartTime ||
                    (this.StintStartTime != null &&
                    this.StintStartTime.Equals(input.StintStartTime))
                ) && 
                (
                    this.StintStartPassingtime == input.StintStartPassingtime ||
                    (this.StintStartPassingtime != null &&
                    this.StintStartPassingtime.Equals(input.StintStartPassingtime))
                ) && 
                (
                    this.StintDuration == input.StintDuration ||
                    (this.StintDuration != null &&
                    this.StintDuration.Equals(input.StintDuration))
                ) && 
                (
                    this.DriverId == input.DriverId ||
                    (this.DriverId != null &&
                    this.DriverId.Equals(input.DriverId))
                ) && 
                (
                    this.DriverStintCount == input.DriverStintCount ||
                    (this.DriverStintCount != null &&
                    this.DriverStintCount.Equals(input.DriverStintCount))
                ) && 
                (
                    this.IsCurrentStint == input.IsCurrentStint ||
                    (this.IsCurrentStint != null &&
                    this.IsCurrentStint.Equals(input.IsCurrentStint))
                ) && 
                (
                    this.IsExtrapolatedStint == input.IsExtrapolatedStint ||
                    (this.IsExtrapolatedStint != null &&
                    this.IsExtrapolatedStint.Equals(input.IsExtrapolatedStint))
                ) && 
                (
                    this.CarId == input.CarId ||
                    (this.CarId != null &&
                    this.CarId.Equals(input.CarId))
                ) && 
                (
                    this.SessionId == input.SessionId ||
                    (this.SessionId != null &&
                    this.SessionId.Equals(input.SessionId))
                ) && 
                (
                    this.CarNumber == input.CarNumber ||
                    (this.CarNumber != null &&
                    this.CarNumber.Equals(input.CarNumber))
                ) && 
                (
                    this.DriverName == input.DriverName ||
                    (this.DriverName != null &&
                    this.DriverName.Equals(input.DriverName))
                ) && 
                (
                    this.DriverShortName == input.DriverShortName ||
                    (this.DriverShortName != null &&
                    this.DriverShortName.Equals(input.DriverShortName))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // The multiply-and-add chain leaves the int range after a few steps: 41 * 59 to the
            // fifth power is about 29.3 billion, well past 2,147,483,647. The unchecked block
            // makes that wrap instead of throwing, even in a build that enables checked
            // arithmetic.
            unchecked // Overflow is fine, just wrap
            {
                // The hash is seeded with 41. Each non-null property multiplies the running value
                // by 59 and adds its own hash, so the result depends on the order of the
                // properties as well as their values. With every property null the result stays
                // 41.
                int hashCode = 41;
                    // A null property is skipped rather than folded in as a constant. Equal
                    // instances still hash alike, because Equals also requires matching nulls.
                    if (this.AverageLaptime != null)
                    hashCode = hashCode * 59 + this.AverageLaptime.GetHashCode();
                    if (this.ValidLapCount != null)
                    hashCode = hashCode * 59 + this.ValidLapCount.GetHashCode();
                    // Int hashes are the values themselves. With only LapCount = 3 set, the result
                    // is 41 * 59 + 3 = 2422, while LapCount = 0 gives 2419, so zero and null hash
                    // differently.
                    if (this.LapCount != null)
                    hashCode = hashCode * 59 + this.LapCount.GetHashCode();
                    if (this.MedianLaptime != null)
                    hashCode = hashCode * 59 + this.MedianLaptime.GetHashCode();
                    if (this.DeviationLaptime != null)
                    hashCode = hashCode * 59 + this.DeviationLaptime.GetHashCode();
                    if (this.MinLaptime != null)
                    hashCode = hashCode * 59 + this.MinLaptime.GetHashCode();
                    if (this.MaxLaptime != null)
                    hashCode = hashCode * 59 + this.MaxLaptime.GetHashCode();
                    if (this.StintNumber != null)
                    hashCode = hashCode * 59 + this.StintNumber.GetHashCode();
                    if (this.StintStartTime != null)
                    hashCode = hashCode * 59 + this.StintStartTime.GetHashCode();
                    if (this.StintStartPassingtime != null)
                    hashCode = hashCode * 59 + this.StintStartPassingtime.GetHashCode();
                    if (this.StintDuration != null)
                    hashCode = hashCode * 59 + this.StintDuration.GetHashCode();
                    if (this.DriverId != null)
                    hashCode = hashCode * 59 + this.DriverId.GetHashCode();
                    if (this.DriverStintCount != null)
                    hashCode = hashCode * 59 + this.DriverStintCount.GetHashCode();
                    // A bool hashes to 1 for true and 0 for false. A false flag still multiplies
                    // the running value by 59, so false and null produce different hashes.
                    if (this.IsCurrentStint != null)
                    hashCode = hashCode * 59 + this.IsCurrentStint.GetHashCode();
                    if (this.IsExtrapolatedStint != null)
                    hashCode = hashCode * 59 + this.IsExtrapolatedStint.GetHashCode();
                    if (this.CarId != null)
                    hashCode = hashCode * 59 + this.CarId.GetHashCode();
                    if (this.SessionId != null)
                    hashCode = hashCode * 59 + this.SessionId.GetHashCode();
                    // String hashes come from string.GetHashCode. On runtimes that randomize
                    // string hashing this differs between processes, so the combined value is only
                    // meaningful in memory and should not be stored or sent.
                    if (this.CarNumber != null)
                    hashCode = hashCode * 59 + this.CarNumber.GetHashCode();
                    if (this.DriverName != null)
                    hashCode = hashCode * 59 + this.DriverName.GetHashCode();
                    if (this.DriverShortName != null)
                    hashCode = hashCode * 59 + this.DriverShortName.GetHashCode();
                // Every property has a public setter. Changing one after the instance is placed in
                // a HashSet or used as a Dictionary key changes this value, and the entry can then
                // no longer be found.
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
            // The method yields an empty sequence, and no property carries a validation attribute,
            // so Validator accepts any combination of values here, including negative counts or
            // times. It is an explicit interface implementation, reachable only through an
            // IValidatableObject reference.
            yield break;
        }
    }
}

/*
 * Holds one lap of timing data in two shapes: nullable public members that Json.NET reads and
 * writes under their DataMember names, and an explicit ISeLap view that the strategy engine sees
 * as plain values. The ISeLap getters turn missing numbers into -1 or 0 and missing flags into
 * false, and divide the lap, race, pit and power-mode times by 1000. Pit and power-mode data come
 * from the InOuts object and track flags from TrackStatus. Several ISeLap setters also write into
 * InOuts, and those that target only InOuts do nothing while it is null.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;
using LorroRix.StrategyEngine.ISe.Model;
using System.Linq.Expressions;
using JsonSubTypes;

namespace LorroRix.Client.WebApiProxy
{
    /// <summary>
    /// Lap
    /// </summary>
    [DataContract]
    public partial class Lap :  IEquatable<Lap>, IValidatableObject, LorroRix.StrategyEngine.ISe.Model.ISeLap
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Lap" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected Lap() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="Lap" /> class.
        /// </summary>
        /// <param name="lapNumber">lapNumber (required).</param>
        /// <param name="carId">carId (required).</param>
        /// <param name="carNumber">carNumber.</param>
        /// <param name="laptime">laptime (required).</param>
        /// <param name="passingTime">passingTime (required).</param>
        /// <param name="raceTime">raceTime (required).</param>
        /// <param name="driverId">driverId (required).</param>
        /// <param name="driverName">driverName.</param>
        /// <param name="nbPitstop">nbPitstop.</param>
        /// <param name="isCurrentRunningLap">isCurrentRunningLap.</param>
        /// <param name="sectors">sectors.</param>
        /// <param name="speeds">speeds.</param>
        /// <param name="inOuts">inOuts.</param>
        /// <param name="isUsed">isUsed.</param>
        /// <param name="trackStatus">trackStatus.</param>
        /// <param name="isRetired">isRetired.</param>
        /// <param name="isRetiredLapNumber">isRetiredLapNumber.</param>
        /// <param name="tyreLapCount">tyreLapCount.</param>
        /// <param name="lapId">lapId.</param>
        /// <param name="sessionId">sessionId.</param>
        /// <param name="stint">stint.</param>
        /// <param name="relativeLapNumber">relativeLapNumber.</param>
        /// <param name="comment">comment.</param>
        /// <param name="trackTime">trackTime.</param>
        /// <param name="pitlaneTime">pitlaneTime.</param>
        public Lap(int? lapNumber = default(int?), long? carId = default(long?), string carNumber = default(string), double? laptime = default(double?), long? passingTime = default(long?), double? raceTime = default(double?), long? driverId = default(long?), string driverName = default(string), int? nbPitstop = default(int?), bool? isCurrentRunningLap = default(bool?), List<Model.SectorTime> sectors = default(List<Model.SectorTime>), List<Speed> speeds = default(List<Speed>), Model.PitInfo inOuts = default(Model.PitInfo), bool? isUsed = default(bool?), TrackStatus trackStatus = default(TrackStatus), bool? isRetired = default(bool?), int? isRetiredLapNumber = default(int?), int? tyreLapCount = default(int?), long? lapId = default(long?), long? sessionId = default(long?), int? stint = default(int?), int? relativeLapNumber = default(int?), string comment = default(string), double? trackTime = default(double?), double? pitlaneTime = default(double?))
        {
            // to ensure "lapNumber" is required (not null)
            if (lapNumber == null)
            {
                // Each required value is checked in turn and the first null throws
                // InvalidDataException (from System.IO), so a call missing both lapNumber and
                // driverId reports only lapNumber. Json.NET builds instances through the protected
                // parameterless constructor marked JsonConstructor instead. Deserialized laps
                // therefore skip these checks and may hold null in any of these members, which the
                // ISeLap getters below cover with defaults.
                throw new InvalidDataException("lapNumber is a required property for Lap and cannot be null");
            }
            else
            {
                // Stored as the nullable value given; only instances built some other way can
                // reach the ISeLap getter's -1 fallback for this member.
                this.LapNumber = lapNumber;
            }
            // to ensure "carId" is required (not null)
            if (carId == null)
            {
                throw new InvalidDataException("carId is a required property for Lap and cannot be null");
            }
            else
            {
                this.CarId = carId;
            }
            // to ensure "laptime" is required (not null)
            if (laptime == null)
            {
                throw new InvalidDataException("laptime is a required property for Lap and cannot be null");
            }
            else
            {
                // Stored unscaled; the ISeLap view divides it by 1000, so a stored 83456 reads
                // there as 83.456.
                this.Laptime = laptime;
            }
            // to ensure "passingTime" is required (not null)
            if (passingTime == null)
            {
                throw new InvalidDataException("passingTime is a required property for Lap and cannot be null");
            }
            else
            {
                // PassingTime is never scaled in this class; ISeLap.PassingTimeMs returns it
                // unchanged and maps null to 0.
                this.PassingTime = passingTime;
            }
            // to ensure "raceTime" is required (not null)
            if (raceTime == null)
            {
                throw new InvalidDataException("raceTime is a required property for Lap and cannot be null");
            }
            else
            {
                // Like Laptime, kept unscaled here and divided by 1000 by the ISeLap view, so
                // 5400000 reads as 5400.
                this.RaceTime = raceTime;
            }
            // to ensure "driverId" is required (not null)
            if (driverId == null)
            {
                throw new InvalidDataException("driverId is a required property for Lap and cannot be null");
            }
            else
            {
                // DriverId is the last required check; past this point the constructor cannot
                // throw.
                this.DriverId = driverId;
            }
            // Optional members are assigned without checks, so null is accepted for each of them.
            this.CarNumber = carNumber;
            this.DriverName = driverName;
            this.NbPitstop = nbPitstop;
            this.IsCurrentRunningLap = isCurrentRunningLap;
            // The list is stored by reference, so later changes the caller makes to it show up in
            // this lap. The constructor fills only Sectors; the separately serialized Sections
            // list stays null until assigned.
            this.Sectors = sectors;
            this.Speeds = speeds;
            // InOuts is the object most ISeLap pit and power-mode members read and write. While it
            // is null those getters return 0 or false, and setters that target only InOuts discard
            // their value.
            this.InOuts = inOuts;
            this.IsUsed = isUsed;
            // TrackStatus is the sole source of the ISeLap flag and percentage members at the end
            // of the class; a null here makes all of them false or 0.
            this.TrackStatus = trackStatus;
            this.IsRetired = isRetired;
            this.IsRetiredLapNumber = isRetiredLapNumber;
            this.TyreLapCount = tyreLapCount;
            this.LapId = lapId;
            this.SessionId = sessionId;
            this.Stint = stint;
            this.RelativeLapNumber = relativeLapNumber;
            this.Comment = comment;
            this.TrackTime = trackTime;
            this.PitlaneTime = pitlaneTime;
        }

        /// <summary>
        /// Gets or Sets LapNumber
        /// </summary>
        [DataMember(Name="lapNumber", EmitDefaultValue=false)]
        public int? LapNumber { get; set; }

        /// <summary>
        /// Gets or Sets CarId
        /// </summary>
        [DataMember(Name="carId", EmitDefaultValue=false)]
        public long? CarId { get; set; }

        /// <summary>
        /// Gets or Sets CarNumber
        /// </summary>
        [DataMember(Name="carNumber", EmitDefaultValue=false)]
        public string CarNumber { get; set; }

        /// <summary>
        /// Gets or Sets Laptime
        /// </summary>
        [DataMember(Name="laptime", EmitDefaultValue=false)]
        public double? Laptime { get; set; }

        /// <summary>
        /// Gets or Sets PassingTime
        /// </summary>
        [DataMember(Name="passingTime", EmitDefaultValue=false)]
        public long? PassingTime { get; set; }

        /// <summary>
        /// Gets or Sets RaceTime
        /// </summary>
        [DataMember(Name="raceTime", EmitDefaultValue=false)]
        public double? RaceTime { get; set; }

        /// <summary>
        /// Gets or Sets DriverId
        /// </summary>
        [DataMember(Name="driverId", EmitDefaultValue=false)]
        public long? DriverId { get; set; }

        /// <summary>
        /// Gets or Sets DriverName
        /// </summary>
        [DataMember(Name="driverName", EmitDefaultValue=false)]
        public string DriverName { get; set; }

        /// <summary>
        /// Gets or Sets NbPitstop
        /// </summary>
        [DataMember(Name="nbPitstop", EmitDefaultValue=false)]
        public int? NbPitstop { get; set; }

        /// <summary>
        /// Gets or Sets IsCurrentRunningLap
        /// </summary>
        [DataMember(Name="isCurrentRunningLap", EmitDefaultValue=false)]
        public bool? IsCurrentRunningLap { get; set; }

        /// <summary>
        /// Gets or Sets Sectors
        /// </summary>
        [DataMember(Name="sectors", EmitDefaultValue=false)]
        public List<Model.SectorTime> Sectors { get; set; }

        /// <summary>
        /// Serialized under the key "Sections", separate from "sectors", with the same element type
        /// as Sectors. Nothing in this class copies between the two lists, so setting one leaves
        /// the other as it was.
        /// </summary>
        [DataMember(Name="Sections", EmitDefaultValue=false)]
        public List<Model.SectorTime> Sections { get; set; }

        /// <summary>
        /// Gets or Sets Speeds
        /// </summary>
        [DataMember(Name="speeds", EmitDefaultValue=false)]
        public List<Speed> Speeds { get; set; }

        /// <summary>
        /// Gets or Sets InOuts
        /// </summary>
        [DataMember(Name="inOuts", EmitDefaultValue=false)]
        public Model.PitInfo InOuts { get; set; }

        /// <summary>
        /// Gets or Sets IsUsed
        /// </summary>
        [DataMember(Name="isUsed", EmitDefaultValue=false)]
        public bool? IsUsed { get; set; }

        /// <summary>
        /// Gets or Sets TrackStatus
        /// </summary>
        [DataMember(Name="trackStatus", EmitDefaultValue=false)]
        public TrackStatus TrackStatus { get; set; }

        /// <summary>
        /// Gets or Sets IsRetired
        /// </summary>
        [DataMember(Name="isRetired", EmitDefaultValue=false)]
        public bool? IsRetired { get; set; }

        /// <summary>
        /// Gets or Sets IsRetiredLapNumber
        /// </summary>
        [DataMember(Name="isRetiredLapNumber", EmitDefaultValue=false)]
        public int? IsRetiredLapNumber { get; set; }

        /// <summary>
        /// Gets or Sets TyreLapCount
        /// </summary>
        [DataMember(Name="tyreLapCount", EmitDefaultValue=false)]
        public int? TyreLapCount { get; set; }

        /// <summary>
        /// Gets or Sets LapId
        /// </summary>
        [DataMember(Name="lapId", EmitDefaultValue=false)]
        public long? LapId { get; set; }

        /// <summary>
        /// Gets or Sets SessionId
        /// </summary>
        [DataMember(Name="sessionId", EmitDefaultValue=false)]
        public long? SessionId { get; set; }

        /// <summary>
        /// Gets or Sets Stint
        /// </summary>
        [DataMember(Name="stint", EmitDefaultValue=false)]
        public int? Stint { get; set; }

        /// <summary>
        /// Gets or Sets RelativeLapNumber
        /// </summary>
        [DataMember(Name="relativeLapNumber", EmitDefaultValue=false)]
        public int? RelativeLapNumber { get; set; }

        /// <summary>
        /// Gets or Sets Comment
        /// </summary>
        [DataMember(Name="comment", EmitDefaultValue=false)]
        public string Comment { get; set; }

        /// <summary>
        /// Gets or Sets TrackTime
        /// </summary>
        [DataMember(Name="trackTime", EmitDefaultValue=false)]
        public double? TrackTime { get; set; }

        /// <summary>
        /// Gets or Sets PitlaneTime
        /// </summary>
        [DataMember(Name="pitlaneTime", EmitDefaultValue=false)]
        public double? PitlaneTime { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Lists the members one per line. A null member prints as an empty value after its
            // label, because StringBuilder.Append(null) appends nothing.
            StringBuilder sb = new StringBuilder();
            sb.Append("class Lap {\n");
            sb.Append("  LapNumber: ").Append(LapNumber).Append("\n");
            sb.Append("  CarId: ").Append(CarId).Append("\n");
            sb.Append("  CarNumber: ").Append(CarNumber).Append("\n");
            sb.Append("  Laptime: ").Append(Laptime).Append("\n");
            sb.Append("  PassingTime: ").Append(PassingTime).Append("\n");
            sb.Append("  RaceTime: ").Append(RaceTime).Append("\n");
            sb.Append("  DriverId: ").Append(DriverId).Append("\n");
            sb.Append("  DriverName: ").Append(DriverName).Append("\n");
            // IsSpecialLap is not a stored member. It is computed from InOuts, so this line prints
            // False whenever InOuts is null.
            sb.Append("  IsSpecialLap: ").Append(IsSpecialLap).Append("\n");
            sb.Append("  NbPitstop: ").Append(NbPitstop).Append("\n");
            sb.Append("  IsCurrentRunningLap: ").Append(IsCurrentRunningLap).Append("\n");
            // A List prints through its default ToString, which gives the type name rather than
            // the elements; the same holds for Speeds.
            sb.Append("  Sectors: ").Append(Sectors).Append("\n");
            sb.Append("  Speeds: ").Append(Speeds).Append("\n");
            sb.Append("  InOuts: ").Append(InOuts).Append("\n");
            sb.Append("  IsUsed: ").Append(IsUsed).Append("\n");
            sb.Append("  TrackStatus: ").Append(TrackStatus).Append("\n");
            sb.Append("  IsRetired: ").Append(IsRetired).Append("\n");
            sb.Append("  IsRetiredLapNumber: ").Append(IsRetiredLapNumber).Append("\n");
            sb.Append("  TyreLapCount: ").Append(TyreLapCount).Append("\n");
            sb.Append("  LapId: ").Append(LapId).Append("\n");
            sb.Append("  SessionId: ").Append(SessionId).Append("\n");
            sb.Append("  Stint: ").Append(Stint).Append("\n");
            sb.Append("  RelativeLapNumber: ").Append(RelativeLapNumber).Append("\n");
            sb.Append("  Comment: ").Append(Comment).Append("\n");
            sb.Append("  TrackTime: ").Append(TrackTime).Append("\n");
            sb.Append("  PitlaneTime: ").Append(PitlaneTime).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Because the class is a DataContract, Json.NET writes only DataMember members under
            // their given names. The protected computed properties and the ISeLap members are not
            // written. With EmitDefaultValue=false, members that are null are left out, so a lap
            // without a comment has no "comment" key.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The as cast yields null for null input or for any other type, and the typed overload
            // then returns false.
            return this.Equals(input as Lap);
        }

        /// <summary>
        /// Returns true if Lap instances are equal
        /// </summary>
        /// <param name="input">Instance of Lap to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(Lap input)
        {
            // There is no same-reference shortcut; even x.Equals(x) walks every member, which
            // still yields true.
            if (input == null)
            {
                return false;
            }
            // Scalars and strings match when both are null or when Equals agrees. Lists match when
            // they are the same reference, or when both are non-null and SequenceEqual finds equal
            // items in the same order. So [a, b] differs from [b, a], and an empty list differs
            // from null. InOuts and TrackStatus defer to their own Equals.
            return 
                (
                    this.LapNumber == input.LapNumber ||
                    (this.LapNumber != null &&
                    this.LapNumber.Equals(input.LapNumber))
                ) && 
                (
                    this.CarId == input.CarId ||
                    (this.CarId != null &&
                    this.CarId.Equals(input.CarId))
                ) && 
                (
                    this.CarNumber == input.CarNumber ||
                    (this.CarNumber != null &&
                    this.CarNumber.Equals(input.CarNumber))
                ) && 
                (
                    this.Laptime == input.Laptime ||
                    (this.Laptime != null &&
                    this.Laptime.Equals(input.Laptime))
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
                ) && 
                (
                    this.DriverId == input.DriverId ||
                    (this.DriverId != null &&
                    this.DriverId.Equals(input.DriverId))
                ) && 
                (
                    this.DriverName == input.DriverName ||
                    (this.DriverName != null &&
                    this.DriverName.Equals(input.DriverName))
                ) && 
                (
                    this.NbPitstop == input.NbPitstop ||
                    (this.NbPitstop != null &&
                    this.NbPitstop.Equals(input.NbPitstop))
                ) && 
                (
                    this.IsCurrentRunningLap == input.IsCurrentRunningLap ||
                    (this.IsCurrentRunningLap != null &&
                    this.IsCurrentRunningLap.Equals(input.IsCurrentRunningLap))
                ) && 
                (
                    this.Sectors == input.Sectors ||
                    this.Sectors != null &&
                    input.Sectors != null &&
                    this.Sectors.SequenceEqual(input.Sectors)
                ) && 
                (
                    this.Speeds == input.Speeds ||
                    this.Speeds != null &&
                    input.Speeds != null &&
                    this.Speeds.SequenceEqual(input.Speeds)
                ) && 
                (
                    this.InOuts == input.InOuts ||
                    (this.InOuts != null &&
                    this.InOuts.Equals(input.InOuts))
                ) && 
                (
                    this.IsUsed == input.IsUsed ||
                    (this.IsUsed != null &&
                    this.IsUsed.Equals(input.IsUsed))
                ) && 
                (
                    this.TrackStatus == input.TrackStatus ||
                    (this.TrackStatus != null &&
                    this.TrackStatus.Equals(input.TrackStatus))
                ) && 
                (
                    this.IsRetired == input.IsRetired ||
                    (this.IsRetired != null &&
                    this.IsRetired.Equals(input.IsRetired))
                ) && 
                (
                    this.IsRetiredLapNumber == input.IsRetiredLapNumber ||
                    (this.IsRetiredLapNumber != null &&
                    this.IsRetiredLapNumber.Equals(input.IsRetiredLapNumber))
                ) && 
                (
                    this.TyreLapCount == input.TyreLapCount ||
                    (this.TyreLapCount != null &&
                    this.TyreLapCount.Equals(input.TyreLapCount))
                ) && 
                (
                    this.LapId == input.LapId ||
                    (this.LapId != null &&
                    this.LapId.Equals(input.LapId))
                ) && 
                (
                    this.SessionId == input.SessionId ||
                    (this.SessionId != null &&
                    this.SessionId.Equals(input.SessionId))
                ) && 
                (
                    this.Stint == input.Stint ||
                    (this.Stint != null &&
                    this.Stint.Equals(input.Stint))
                ) && 
                (
                    this.RelativeLapNumber == input.RelativeLapNumber ||
                    (this.RelativeLapNumber != null &&
                    this.RelativeLapNumber.Equals(input.RelativeLapNumber))
                ) && 
                (
                    this.Comment == input.Comment ||
                    (this.Comment != null &&
                    this.Comment.Equals(input.Comment))
                ) && 
                (
                    this.TrackTime == input.TrackTime ||
                    (this.TrackTime != null &&
                    this.TrackTime.Equals(input.TrackTime))
                ) && 
                (
                    this.PitlaneTime == input.PitlaneTime ||
                    (this.PitlaneTime != null &&
                    this.PitlaneTime.Equals(input.PitlaneTime))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // The repeated multiply-and-add can exceed int range; unchecked lets it wrap instead
            // of throwing if the project enables overflow checking.
            unchecked // Overflow is fine, just wrap
            {
                // Folding starts from 41 and, for each non-null member, multiplies by 59 and adds
                // that member's hash. With only LapNumber = 3 set, the result is 41 * 59 + 3 =
                // 2422.
                int hashCode = 41;
                // Null members are skipped rather than mixed in as zero, so a lap with every
                // member null hashes to 41.
                if (this.LapNumber != null)
                {
                    hashCode = (hashCode * 59) + this.LapNumber.GetHashCode();
                }
                if (this.CarId != null)
                {
                    hashCode = (hashCode * 59) + this.CarId.GetHashCode();
                }
                if (this.CarNumber != null)
                {
                    hashCode = (hashCode * 59) + this.CarNumber.GetHashCode();
                }
                if (this.Laptime != null)
                {
                    hashCode = (hashCode * 59) + this.Laptime.GetHashCode();
                }
                if (this.PassingTime != null)
                {
                    hashCode = (hashCode * 59) + this.PassingTime.GetHashCode();
                }
                if (this.RaceTime != null)
                {
                    hashCode = (hashCode * 59) + this.RaceTime.GetHashCode();
                }
                if (this.DriverId != null)
                {
                    hashCode = (hashCode * 59) + this.DriverId.GetHashCode();
                }
                if (this.DriverName != null)
                {
                    hashCode = (hashCode * 59) + this.DriverName.GetHashCode();
                }
                if (this.NbPitstop != null)
                {
                    hashCode = (hashCode * 59) + this.NbPitstop.GetHashCode();
                }
                if (this.IsCurrentRunningLap != null)
                {
                    hashCode = (hashCode * 59) + this.IsCurrentRunningLap.GetHashCode();
                }
                if (this.Sectors != null)
                {
                    // Each list item is folded in sequence, which makes the hash order-sensitive
                    // like SequenceEqual in Equals. EqualityComparer.Default gives 0 for a null
                    // item rather than throwing.
                    foreach (var item in this.Sectors)
                        hashCode = (hashCode * 59) + EqualityComparer<Model.SectorTime>.Default.GetHashCode(item);
                }
                if (this.Speeds != null)
                {
                    foreach (var item in this.Speeds)
                        hashCode = (hashCode * 59) + EqualityComparer<Speed>.Default.GetHashCode(item);
                }
                if (this.InOuts != null)
                {
                    hashCode = (hashCode * 59) + this.InOuts.GetHashCode();
                }
                if (this.IsUsed != null)
                {
                    hashCode = (hashCode * 59) + this.IsUsed.GetHashCode();
                }
                if (this.TrackStatus != null)
                {
                    hashCode = (hashCode * 59) + this.TrackStatus.GetHashCode();
                }
                if (this.IsRetired != null)
                {
                    hashCode = (hashCode * 59) + this.IsRetired.GetHashCode();
                }
                if (this.IsRetiredLapNumber != null)
                {
                    hashCode = (hashCode * 59) + this.IsRetiredLapNumber.GetHashCode();
                }
                if (this.TyreLapCount != null)
                {
                    hashCode = (hashCode * 59) + this.TyreLapCount.GetHashCode();
                }
                if (this.LapId != null)
                {
                    hashCode = (hashCode * 59) + this.LapId.GetHashCode();
                }
                if (this.SessionId != null)
                {
                    hashCode = (hashCode * 59) + this.SessionId.GetHashCode();
                }
                if (this.Stint != null)
                {
                    hashCode = (hashCode * 59) + this.Stint.GetHashCode();
                }
                if (this.RelativeLapNumber != null)
                {
                    hashCode = (hashCode * 59) + this.RelativeLapNumber.GetHashCode();
                }
                if (this.Comment != null)
                {
                    hashCode = (hashCode * 59) + this.Comment.GetHashCode();
                }
                if (this.TrackTime != null)
                {
                    hashCode = (hashCode * 59) + this.TrackTime.GetHashCode();
                }
                if (this.PitlaneTime != null)
                {
                    hashCode = (hashCode * 59) + this.PitlaneTime.GetHashCode();
                }
                // Every member is settable, so the hash changes whenever one changes. A Lap should
                // not be modified while it serves as a key in a dictionary or hash set.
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
            // No results are produced, so DataAnnotations validation accepts any Lap, including
            // one with null in the members the constructor requires.
            yield break;
        }

        /// <summary>
        /// The engine sees a non-null int, with -1 meaning the lap number is missing.
        /// </summary>
        int LorroRix.StrategyEngine.ISe.Model.ISeLap.LapNumber { 
            get { return LapNumber ?? -1; }
            set {
                // The value is also copied into InOuts so the pit record keeps the same lap
                // number; with no InOuts only this lap changes.
                this.LapNumber = value;
                if (InOuts != null) {
                    InOuts.LapNumber = value;
                }
            }
        }

        /// <summary>
        /// Follows the same -1 fallback and InOuts mirroring as LapNumber above.
        /// </summary>
        long LorroRix.StrategyEngine.ISe.Model.ISeLap.CarId { 
            get { return CarId ?? -1; }
            set {
                CarId = value;
                if (InOuts != null) {
                    InOuts.CarId = value;
                }
            }
        }

        double LorroRix.StrategyEngine.ISe.Model.ISeLap.Laptime { 
            // Divides the stored value by 1000, so 83456 becomes 83.456; a null Laptime gives 0,
            // not -1.
            get { return (Laptime ?? (0d)) / 1000d; }
            // Multiplies back by 1000 before storing, so setting 83.456 stores about 83456, within
            // binary floating-point rounding.
            set { Laptime = value * 1000d;
            }
        }

        long LorroRix.StrategyEngine.ISe.Model.ISeLap.PassingTimeMs { 
            // Delegates to the protected PassingTimeMs property below, which reads and writes
            // PassingTime with no scaling.
            get { return PassingTimeMs; }
            set { PassingTimeMs = value;
            }
        }
        protected long PassingTimeMs {
            // A missing PassingTime gives 0.
            get => PassingTime ?? 0;
            set => PassingTime = value;
        }

        double LorroRix.StrategyEngine.ISe.Model.ISeLap.RaceTime { 
            // Same scaling as Laptime: a stored 5400000 reads as 5400, and setting 5400 stores
            // 5400000.
            get { return (RaceTime ?? (0d)) / 1000d; }
            set { RaceTime = value * 1000d;
            }
        }

        long LorroRix.StrategyEngine.ISe.Model.ISeLap.DriverId { 
            // Unlike LapNumber and CarId, the setter writes only DriverId and does not touch
            // InOuts.
            get { return DriverId ?? -1; }
            set { DriverId = value;
            }
        }

        bool LorroRix.StrategyEngine.ISe.Model.ISeLap.IsSpecialLap { 
            get { return IsSpecialLap; }
        }
        /// <summary>
        /// Taken from InOuts. It is false when InOuts is null or yields no value; the ISeLap member
        /// exposes it read-only.
        /// </summary>
        protected bool IsSpecialLap => InOuts?.IsSpecialLap ?? ((bool?)false) ?? false;

        bool LorroRix.StrategyEngine.ISe.Model.ISeLap.IsCurrentRunningLap { 
            // Read-only through ISeLap; a missing value counts as false.
            get { return IsCurrentRunningLap ?? false; }
        }

        bool LorroRix.StrategyEngine.ISe.Model.ISeLap.IsUsed { 
            // Both directions map to IsUsed; a null stored value reads as false, and any set
            // replaces it with a definite true or false.
            get { return IsUsed ?? false; }
            set { IsUsed = value;
            }
        }

        bool LorroRix.StrategyEngine.ISe.Model.ISeLap.IsRetired { 
            // Read-only through ISeLap; a missing value counts as false.
            get { return IsRetired ?? false; }
        }

        int LorroRix.StrategyEngine.ISe.Model.ISeLap.IsRetiredLapNumber { 
            // Read-only through ISeLap; a missing value gives -1, matching the fallback used for
            // LapNumber.
            get { return IsRetiredLapNumber ?? -1; }
        }

        bool LorroRix.StrategyEngine.ISe.Model.ISeLap.IsRunning { 
            get { return IsRunning; }
        }
        /// <summary>
        /// Taken from InOuts and false when InOuts is absent. No stored member of this lap backs
        /// it.
        /// </summary>
        protected bool IsRunning => InOuts?.IsRunning ?? ((bool?)false) ?? false;

        double LorroRix.StrategyEngine.ISe.Model.ISeLap.PitInRacetime { 
            get { return PitInRacetime; }
            set { PitInRacetime = value; }
        }
        protected double PitInRacetime {
            // Null InOuts makes the division null, and ?? turns that into 0. A stored 3600500
            // reads as 3600.5.
            get => (InOuts?.PitInRacetime / 1000d) ?? (0);
            set {
                // Without InOuts the value is discarded, so a later read returns 0 rather than
                // what was set.
                if(InOuts != null) {
                    InOuts.PitInRacetime = value * 1000d;
                }
            }
        }

        double LorroRix.StrategyEngine.ISe.Model.ISeLap.PitOutRacetime { 
            get { return PitOutRacetime; }
            set { PitOutRacetime = value; }
        }
        protected double PitOutRacetime {
            // Same scaling and null handling as PitInRacetime: the InOuts value is divided by 1000
            // and a missing InOuts gives 0.
            get => (InOuts?.PitOutRacetime / 1000d) ?? (0);
            set {
                // Discarded while InOuts is null; otherwise stored multiplied by 1000.
                if(InOuts != null) {
                    InOuts.PitOutRacetime = value * 1000d;
                }
            }
        }

        int LorroRix.StrategyEngine.ISe.Model.ISeLap.NbPitStop { 
            get { return NbPitStop; }
            set { NbPitStop = value; }
        }
        /// <summary>
        /// Not the same member as the public NbPitstop: the names differ only in the case of S.
        /// </summary>
        protected int NbPitStop {
            // Reads the pit stop count from InOuts and, without InOuts, from this lap's NbPitstop
            // member.
            get => InOuts?.NbPitStop ?? NbPitstop ?? 0;
            // The setter writes both stores so a read gives the same count back whether or not
            // InOuts exists. For example, with InOuts.NbPitStop = 1 and NbPitstop = 2, setting 3
            // updates both to 3.
            set {
                NbPitstop = value;
                if(InOuts != null) {
                    InOuts.NbPitStop = value;
                }
            }
        }

        bool LorroRix.StrategyEngine.ISe.Model.ISeLap.PowerModeAttackOn { 
            get { return PowerModeAttackOn; }
            set { PowerModeAttackOn = value; }
        }
        protected bool PowerModeAttackOn {
            // Read from InOuts and false when InOuts is missing.
            get => InOuts?.PowerModeAttackOn ?? ((bool?)false) ?? false;
            // Discarded while InOuts is null, so a later read still returns false.
            set {
                if(InOuts != null) {
                    InOuts.PowerModeAttackOn = value;
                }
            }
        }

        double LorroRix.StrategyEngine.ISe.Model.ISeLap.PowerModeAttackDuration { 
            get { return PowerModeAttackDuration; }
            set { PowerModeAttackDuration = value; }
        }
        protected double PowerModeAttackDuration {
            // The setter assigns a double to InOuts.PowerModeAttackDuration, so this division by
            // 1000 is floating-point. A stored 30000 reads as 30, and a missing InOuts gives 0.
            get => (InOuts?.PowerModeAttackDuration / 1000) ?? (0);
            set {
                // Stored multiplied by 1000 and dropped when there is no InOuts.
                if(InOuts != null) {
                    InOuts.PowerModeAttackDuration = value * 1000d;
                }
            }
        }

        bool LorroRix.StrategyEngine.ISe.Model.ISeLap.PowerModeFanboostOn { 
            get { return PowerModeFanboostOn; }
            set { PowerModeFanboostOn = value; }
        }
        protected bool PowerModeFanboostOn {
            // Same pattern as PowerModeAttackOn: false without InOuts, and writes are kept only in
            // InOuts.
            get => InOuts?.PowerModeFanboostOn ?? ((bool?)false) ?? false;
            set {
                if(InOuts != null) {
                    InOuts.PowerModeFanboostOn = value;
                }
            }
        }

        double LorroRix.StrategyEngine.ISe.Model.ISeLap.PowerModeFanboostDuration { 
            get { return PowerModeFanboostDuration; }
            set { PowerModeFanboostDuration = value; }
        }
        protected double PowerModeFanboostDuration {
            // Same scaling as PowerModeAttackDuration: the InOuts value is divided by 1000 on read
            // and multiplied by 1000 on write.
            get => (InOuts?.PowerModeFanboostDuration / 1000) ?? (0);
            set {
                if(InOuts != null) {
                    InOuts.PowerModeFanboostDuration = value * 1000d;
                }
            }
        }

        double LorroRix.StrategyEngine.ISe.Model.ISeLap.PitTime { 
            get { return PitTime; }
            set { PitTime = value; }
        }
        protected double PitTime {
            // A stored 25300 reads as 25.3; null InOuts gives 0.
            get => (InOuts?.PitTime / 1000d) ?? (0);
            set {
                // Stored multiplied by 1000 and discarded when there is no InOuts.
                if(InOuts != null) {
                    InOuts.PitTime = value * 1000d;
                }
            }
        }

        double LorroRix.StrategyEngine.ISe.Model.ISeLap.PowerModeAttackPercentage { 
            get { return PowerModeAttackPercentage; }
            set { PowerModeAttackPercentage = value; }
        }
        protected double PowerModeAttackPercentage {
            // Percentages pass through without the 1000 scaling used for times; a missing InOuts
            // gives 0.
            get => InOuts?.PowerModeAttackPercentage ?? ((double?)0) ?? 0;
            set {
                // Stored exactly as given, and only when InOuts exists.
                if(InOuts != null) {
                    InOuts.PowerModeAttackPercentage = value;
                }
            }
        }

        double LorroRix.StrategyEngine.ISe.Model.ISeLap.PowerModeFanboostPercentage { 
            get { return PowerModeFanboostPercentage; }
            set { PowerModeFanboostPercentage = value; }
        }
        protected double PowerModeFanboostPercentage {
            // Same as PowerModeAttackPercentage: no scaling, 0 without InOuts, and writes are kept
            // only in InOuts.
            get => InOuts?.PowerModeFanboostPercentage ?? ((double?)0) ?? 0;
            set {
                if(InOuts != null) {
                    InOuts.PowerModeFanboostPercentage = value;
                }
            }
        }

        bool LorroRix.StrategyEngine.ISe.Model.ISeLap.IsGreen { 
            get { return IsGreen; }
        }
        /// <summary>
        /// This and the other TrackStatus members below are read-only through ISeLap and fall back
        /// to false or 0 when TrackStatus is null.
        /// </summary>
        protected bool IsGreen => this.TrackStatus?.IsGreen ?? ((bool?)false) ?? false;

        bool LorroRix.StrategyEngine.ISe.Model.ISeLap.IsYellow { 
            get { return IsYellow; }
        }
        /// <summary>
        /// Yellow status comes from TrackStatus alone and is false when it is missing.
        /// </summary>
        protected bool IsYellow => this.TrackStatus?.IsYellow ?? ((bool?)false) ?? false;

        double LorroRix.StrategyEngine.ISe.Model.ISeLap.PercentageYellow { 
            get { return PercentageYellow; }
        }
        /// <summary>
        /// Passed through without scaling, so the value keeps whatever range TrackStatus uses.
        /// </summary>
        protected double PercentageYellow => this.TrackStatus?.PercentageYellow ?? ((double?)0) ?? 0;

        bool LorroRix.StrategyEngine.ISe.Model.ISeLap.IsFCY { 
            get { return IsFCY; }
        }
        /// <summary>
        /// IsFCY is the same flag name on TrackStatus; false when TrackStatus is missing.
        /// </summary>
        protected bool IsFCY => this.TrackStatus?.IsFCY ?? ((bool?)false) ?? false;

        double LorroRix.StrategyEngine.ISe.Model.ISeLap.PercentageFCY { 
            get { return PercentageFCY; }
        }
        /// <summary>
        /// Unscaled like PercentageYellow; 0 when TrackStatus is missing.
        /// </summary>
        protected double PercentageFCY => this.TrackStatus?.PercentageFCY ?? ((double?)0) ?? 0;

        bool LorroRix.StrategyEngine.ISe.Model.ISeLap.IsSlowZone { 
            get { return IsSlowZone; }
        }
        /// <summary>
        /// False when TrackStatus is missing.
        /// </summary>
        protected bool IsSlowZone => this.TrackStatus?.IsSlowZone ?? ((bool?)false) ?? false;

        double LorroRix.StrategyEngine.ISe.Model.ISeLap.PercentageSlowZone { 
            get { return PercentageSlowZone; }
        }
        /// <summary>
        /// Unscaled; 0 when TrackStatus is missing.
        /// </summary>
        protected double PercentageSlowZone => this.TrackStatus?.PercentageSlowZone ?? ((double?)0) ?? 0;

        bool LorroRix.StrategyEngine.ISe.Model.ISeLap.IsSafetyCar { 
            get { return IsSafetyCar; }
        }
        /// <summary>
        /// False when TrackStatus is missing.
        /// </summary>
        protected bool IsSafetyCar => this.TrackStatus?.IsSafetyCar ?? ((bool?)false) ?? false;

        double LorroRix.StrategyEngine.ISe.Model.ISeLap.PercentageSafetyCar { 
            get { return PercentageSafetyCar; }
        }
        /// <summary>
        /// Unscaled; 0 when TrackStatus is missing.
        /// </summary>
        protected double PercentageSafetyCar => this.TrackStatus?.PercentageSafetyCar ?? ((double?)0) ?? 0;

        bool LorroRix.StrategyEngine.ISe.Model.ISeLap.IsRed { 
            get { return IsRed; }
        }
        /// <summary>
        /// The one TrackStatus flag here without a matching percentage member; false when
        /// TrackStatus is missing.
        /// </summary>
        protected bool IsRed => this.TrackStatus?.IsRed ?? ((bool?)false) ?? false;
    }
}

/*
 * Holds one car's lap result as a serializable data model, with explicit implementations of the
 * strategy engine's car-result interface layered on top of the same values. The public constructor
 * rejects null for nine required values and copies the rest as given. The protected parameterless
 * constructor is the one Newtonsoft.Json uses, so deserialized objects skip those null checks.
 * ToString, ToJson, Equals and GetHashCode all read the raw stored values. The interface view
 * changes several of them on each read: times are divided by 1000, a null car id becomes -1 and a
 * null retired flag becomes false, so code reading through the interface sees different numbers
 * than code reading the public properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.ComponentModel.DataAnnotations;

namespace LorroRix.Client.WebApiProxy
{
    /// <summary>
    /// CarResult
    /// </summary>
    [DataContract]
    public class CarResult : IEquatable<CarResult>, IValidatableObject, LorroRix.StrategyEngine.ISe.Model.ISeCarResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CarResult" /> class.
        /// </summary>
        [Newtonsoft.Json.JsonConstructorAttribute]
        protected CarResult() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="CarResult" /> class.
        /// </summary>
        /// <param name="lapNumber">lapNumber (required).</param>
        /// <param name="carId">carId (required).</param>
        /// <param name="carNumber">carNumber.</param>
        /// <param name="laptime">laptime (required).</param>
        /// <param name="passingTime">passingTime (required).</param>
        /// <param name="raceTime">raceTime (required).</param>
        /// <param name="driverId">driverId (required).</param>
        /// <param name="driverName">driverName.</param>
        /// <param name="isCurrentRunningLap">isCurrentRunningLap.</param>
        /// <param name="sectors">sectors.</param>
        /// <param name="speeds">speeds.</param>
        /// <param name="inOuts">inOuts.</param>
        /// <param name="isUsed">isUsed.</param>
        /// <param name="teamName">teamName.</param>
        /// <param name="category">category.</param>
        /// <param name="rank">rank.</param>
        /// <param name="bestLaptime">bestLaptime.</param>
        /// <param name="bestOverallLaptime">bestOverallLaptime.</param>
        /// <param name="bestCarSpeedArray">bestCarSpeedArray.</param>
        /// <param name="bestOverallSpeedArray">bestOverallSpeedArray.</param>
        /// <param name="bestCarSectorArray">bestCarSectorArray.</param>
        /// <param name="bestOverallSectorArray">bestOverallSectorArray.</param>
        /// <param name="diff">diff.</param>
        /// <param name="gap">gap.</param>
        /// <param name="trackStatus">trackStatus.</param>
        /// <param name="isRetired">isRetired.</param>
        /// <param name="movingAverageLaptime">movingAverageLaptime.</param>
        /// <param name="idealLaptime">idealLaptime.</param>
        /// <param name="vMax">vMax.</param>
        /// <param name="sessionId">sessionId.</param>
        /// <param name="lastLaptime">lastLaptime (required).</param>
        /// <param name="lastPassingTime">lastPassingTime (required).</param>
        /// <param name="lastRaceTime">lastRaceTime (required).</param>
        public CarResult(int? lapNumber = default(int?), long? carId = default(long?), string carNumber = default(string), double? laptime = default(double?), long? passingTime = default(long?), double? raceTime = default(double?), long? driverId = default(long?), string driverName = default(string), bool? isCurrentRunningLap = default(bool?), List<Model.SectorTime> sectors = default(List<Model.SectorTime>), List<Speed> speeds = default(List<Speed>), Model.PitInfo inOuts = default(Model.PitInfo), bool? isUsed = default(bool?), string teamName = default(string), string category = default(string), int? rank = default(int?), double? bestLaptime = default(double?), double? bestOverallLaptime = default(double?), List<float?> bestCarSpeedArray = default(List<float?>), List<float?> bestOverallSpeedArray = default(List<float?>), List<double?> bestCarSectorArray = default(List<double?>), List<double?> bestOverallSectorArray = default(List<double?>), double? diff = default(double?), double? gap = default(double?), TrackStatus trackStatus = default(TrackStatus), bool? isRetired = default(bool?), double? movingAverageLaptime = default(double?), double? idealLaptime = default(double?), double? vMax = default(double?), long? sessionId = default(long?), double? lastLaptime = default(double?), long? lastPassingTime = default(long?), double? lastRaceTime = default(double?))
        {
            // to ensure "lapNumber" is required (not null)
            if (lapNumber == null)
            {
                // Required values are checked in parameter order, so when several are missing only
                // the first one, lapNumber here, is reported. Every parameter defaults to null, so
                // a call with no arguments from outside the class and its subclasses binds to this
                // constructor rather than the protected one, and fails at this line.
                throw new InvalidDataException("lapNumber is a required property for CarResult and cannot be null");
            }
            else
            {
                // The property keeps its nullable type even though null was just ruled out, so the
                // public setter can still clear it after construction.
                this.LapNumber = lapNumber;
            }
            // to ensure "carId" is required (not null)
            if (carId == null)
            {
                // Because null is rejected here, a null CarId, which the interface view turns into
                // -1, can only come from the JSON constructor or from a later assignment.
                throw new InvalidDataException("carId is a required property for CarResult and cannot be null");
            }
            else
            {
                this.CarId = carId;
            }
            // to ensure "laptime" is required (not null)
            if (laptime == null)
            {
                // The required times are stored exactly as passed, with no range or sign check and
                // no scaling; the division by 1000 happens only in the interface properties
                // further down.
                throw new InvalidDataException("laptime is a required property for CarResult and cannot be null");
            }
            else
            {
                this.Laptime = laptime;
            }
            // to ensure "passingTime" is required (not null)
            if (passingTime == null)
            {
                // PassingTime is a long while RaceTime and Laptime are doubles, so the three time
                // values are not interchangeable types when copied or compared.
                throw new InvalidDataException("passingTime is a required property for CarResult and cannot be null");
            }
            else
            {
                this.PassingTime = passingTime;
            }
            // to ensure "raceTime" is required (not null)
            if (raceTime == null)
            {
                throw new InvalidDataException("raceTime is a required property for CarResult and cannot be null");
            }
            else
            {
                this.RaceTime = raceTime;
            }
            // to ensure "driverId" is required (not null)
            if (driverId == null)
            {
                throw new InvalidDataException("driverId is a required property for CarResult and cannot be null");
            }
            else
            {
                this.DriverId = driverId;
            }
            // to ensure "lastLaptime" is required (not null)
            if (lastLaptime == null)
            {
                // The three Last* values are required in the same way as the current lap values,
                // so a caller must supply all nine before any optional value is stored.
                throw new InvalidDataException("lastLaptime is a required property for CarResult and cannot be null");
            }
            else
            {
                this.LastLaptime = lastLaptime;
            }
            // to ensure "lastPassingTime" is required (not null)
            if (lastPassingTime == null)
            {
                throw new InvalidDataException("lastPassingTime is a required property for CarResult and cannot be null");
            }
            else
            {
                this.LastPassingTime = lastPassingTime;
            }
            // to ensure "lastRaceTime" is required (not null)
            if (lastRaceTime == null)
            {
                // Past this check all nine required values are known to be non-null; nothing below
                // can throw.
                throw new InvalidDataException("lastRaceTime is a required property for CarResult and cannot be null");
            }
            else
            {
                this.LastRaceTime = lastRaceTime;
            }
            // Optional values are copied without checks. A null left here is dropped from
            // serialized output because each property is marked EmitDefaultValue = false.
            this.CarNumber = carNumber;
            this.DriverName = driverName;
            this.IsCurrentRunningLap = isCurrentRunningLap;
            // Lists are stored by reference, so later changes the caller makes to the same list
            // show up here and change what Equals and GetHashCode return.
            this.Sectors = sectors;
            this.Speeds = speeds;
            this.InOuts = inOuts;
            this.IsUsed = isUsed;
            this.TeamName = teamName;
            this.Category = category;
            this.Rank = rank;
            this.BestLaptime = bestLaptime;
            this.BestOverallLaptime = bestOverallLaptime;
            // The best arrays keep their raw scale. Only the two sector arrays get a
            // divided-by-1000 view through the interface; the speed arrays get no such conversion
            // in this class.
            this.BestCarSpeedArray = bestCarSpeedArray;
            this.BestOverallSpeedArray = bestOverallSpeedArray;
            this.BestCarSectorArray = bestCarSectorArray;
            this.BestOverallSectorArray = bestOverallSectorArray;
            this.Diff = diff;
            this.Gap = gap;
            this.TrackStatus = trackStatus;
            this.IsRetired = isRetired;
            this.MovingAverageLaptime = movingAverageLaptime;
            this.IdealLaptime = idealLaptime;
            this.VMax = vMax;
            // SectionTimes, BestCarSectionTimeArray and BestOverallSectionTimeArray have no
            // constructor parameter, so they are still null when this constructor finishes.
            this.SessionId = sessionId;
        }

        /// <summary>
        /// Gets or Sets LapNumber
        /// </summary>
        [DataMember(Name = "LapNumber", EmitDefaultValue = false)]
        public int? LapNumber { get; set; }

        /// <summary>
        /// Gets or Sets CarId
        /// </summary>
        [DataMember(Name = "CarId", EmitDefaultValue = false)]
        public long? CarId { get; set; }

        /// <summary>
        /// Gets or Sets CarNumber
        /// </summary>
        [DataMember(Name = "CarNumber", EmitDefaultValue = false)]
        public string CarNumber { get; set; }

        /// <summary>
        /// Gets or Sets Laptime
        /// </summary>
        [DataMember(Name = "Laptime", EmitDefaultValue = false)]
        public double? Laptime { get; set; }

        /// <summary>
        /// Gets or Sets PassingTime
        /// </summary>
        [DataMember(Name = "PassingTime", EmitDefaultValue = false)]
        public long? PassingTime { get; set; }

        /// <summary>
        /// Gets or Sets RaceTime
        /// </summary>
        [DataMember(Name = "RaceTime", EmitDefaultValue = false)]
        public double? RaceTime { get; set; }

        /// <summary>
        /// Gets or Sets DriverId
        /// </summary>
        [DataMember(Name = "DriverId", EmitDefaultValue = false)]
        public long? DriverId { get; set; }

        /// <summary>
        /// Gets or Sets DriverName
        /// </summary>
        [DataMember(Name = "DriverName", EmitDefaultValue = false)]
        public string DriverName { get; set; }

        /// <summary>
        /// Gets or Sets IsCurrentRunningLap
        /// </summary>
        [DataMember(Name = "IsCurrentRunningLap", EmitDefaultValue = false)]
        public bool? IsCurrentRunningLap { get; set; }

        /// <summary>
        /// Gets or Sets Sectors
        /// </summary>
        [DataMember(Name = "Sectors", EmitDefaultValue = false)]
        public List<Model.SectorTime> Sectors { get; set; }

        /// <summary>
        /// Only deserialization of the "SectionTimes" member or a direct assignment fills this
        /// list. ToString, Equals and GetHashCode do not read it, so two objects that differ only
        /// here compare equal and hash alike.
        /// </summary>
        [DataMember(Name = "SectionTimes", EmitDefaultValue = false)]
        public List<Model.SectorTime> SectionTimes { get; set; }

        /// <summary>
        /// Gets or Sets Speeds
        /// </summary>
        [DataMember(Name = "Speeds", EmitDefaultValue = false)]
        public List<Speed> Speeds { get; set; }

        /// <summary>
        /// Gets or Sets InOuts
        /// </summary>
        [DataMember(Name = "InOuts", EmitDefaultValue = false)]
        public Model.PitInfo InOuts { get; set; }

        /// <summary>
        /// Gets or Sets IsUsed
        /// </summary>
        [DataMember(Name = "IsUsed", EmitDefaultValue = false)]
        public bool? IsUsed { get; set; }

        /// <summary>
        /// Gets or Sets TeamName
        /// </summary>
        [DataMember(Name = "TeamName", EmitDefaultValue = false)]
        public string TeamName { get; set; }

        /// <summary>
        /// Gets or Sets Category
        /// </summary>
        [DataMember(Name = "Category", EmitDefaultValue = false)]
        public string Category { get; set; }

        /// <summary>
        /// Gets or Sets Rank
        /// </summary>
        [DataMember(Name = "Rank", EmitDefaultValue = false)]
        public int? Rank { get; set; }

        /// <summary>
        /// Gets or Sets BestLaptime
        /// </summary>
        [DataMember(Name = "BestLaptime", EmitDefaultValue = false)]
        public double? BestLaptime { get; set; }

        /// <summary>
        /// Gets or Sets BestOverallLaptime
        /// </summary>
        [DataMember(Name = "BestOverallLaptime", EmitDefaultValue = false)]
        public double? BestOverallLaptime { get; set; }

        /// <summary>
        /// Gets or Sets BestCarSpeedArray
        /// </summary>
        [DataMember(Name = "BestCarSpeedArray", EmitDefaultValue = false)]
        public List<float?> BestCarSpeedArray { get; set; }

        /// <summary>
        /// Gets or Sets BestOverallSpeedArray
        /// </summary>
        [DataMember(Name = "BestOverallSpeedArray", EmitDefaultValue = false)]
        public List<float?> BestOverallSpeedArray { get; set; }

        /// <summary>
        /// Gets or Sets BestCarSectorArray
        /// </summary>
        [DataMember(Name = "BestCarSectorArray", EmitDefaultValue = false)]
        public List<double?> BestCarSectorArray { get; set; }

        /// <summary>
        /// Gets or Sets BestOverallSectorArray
        /// </summary>
        [DataMember(Name = "BestOverallSectorArray", EmitDefaultValue = false)]
        public List<double?> BestOverallSectorArray { get; set; }

        /// <summary>
        /// Like SectionTimes, this list is filled only by deserialization or assignment and is left
        /// out of ToString, Equals and GetHashCode. Unlike BestCarSectorArray, it has no
        /// divided-by-1000 interface view in this class.
        /// </summary>
        [DataMember(Name = "BestCarSectionTimeArray", EmitDefaultValue = false)]
        public List<double?> BestCarSectionTimeArray { get; set; }

        /// <summary>
        /// Follows the same rules as BestCarSectionTimeArray: serialized when set, but ignored by
        /// equality, hashing and ToString.
        /// </summary>
        [DataMember(Name = "BestOverallSectionTimeArray", EmitDefaultValue = false)]
        public List<double?> BestOverallSectionTimeArray { get; set; }

        /// <summary>
        /// Gets or Sets Diff
        /// </summary>
        [DataMember(Name = "Diff", EmitDefaultValue = false)]
        public double? Diff { get; set; }

        /// <summary>
        /// Gets or Sets Gap
        /// </summary>
        [DataMember(Name = "Gap", EmitDefaultValue = false)]
        public double? Gap { get; set; }

        /// <summary>
        /// Gets or Sets TrackStatus
        /// </summary>
        [DataMember(Name = "TrackStatus", EmitDefaultValue = false)]
        public TrackStatus TrackStatus { get; set; }

        /// <summary>
        /// Gets or Sets IsRetired
        /// </summary>
        [DataMember(Name = "IsRetired", EmitDefaultValue = false)]
        public bool? IsRetired { get; set; }

        /// <summary>
        /// Gets or Sets MovingAverageLaptime
        /// </summary>
        [DataMember(Name = "MovingAverageLaptime", EmitDefaultValue = false)]
        public double? MovingAverageLaptime { get; set; }

        /// <summary>
        /// Gets or Sets IdealLaptime
        /// </summary>
        [DataMember(Name = "IdealLaptime", EmitDefaultValue = false)]
        public double? IdealLaptime { get; set; }

        /// <summary>
        /// Gets or Sets VMax
        /// </summary>
        [DataMember(Name = "VMax", EmitDefaultValue = false)]
        public double? VMax { get; set; }

        /// <summary>
        /// Gets or Sets SessionId
        /// </summary>
        [DataMember(Name = "SessionId", EmitDefaultValue = false)]
        public long? SessionId { get; set; }

        /// <summary>
        /// Gets or Sets LastLaptime
        /// </summary>
        [DataMember(Name = "LastLaptime", EmitDefaultValue = false)]
        public double? LastLaptime { get; set; }

        /// <summary>
        /// Gets or Sets LastPassingTime
        /// </summary>
        [DataMember(Name = "LastPassingTime", EmitDefaultValue = false)]
        public long? LastPassingTime { get; set; }

        /// <summary>
        /// Gets or Sets LastRaceTime
        /// </summary>
        [DataMember(Name = "LastRaceTime", EmitDefaultValue = false)]
        public double? LastRaceTime { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Builds multi-line text with one "  Name: value" line for each listed property, in
            // declaration order. A null property appends nothing, which leaves the label followed
            // directly by a newline.
            StringBuilder sb = new StringBuilder();
            sb.Append("class CarResult {\n");
            // Values are appended raw. Nullable numbers go through object.ToString, so doubles use
            // the current culture's decimal separator, and no division by 1000 is applied here.
            sb.Append("  LapNumber: ").Append(LapNumber).Append("\n");
            sb.Append("  CarId: ").Append(CarId).Append("\n");
            sb.Append("  CarNumber: ").Append(CarNumber).Append("\n");
            sb.Append("  Laptime: ").Append(Laptime).Append("\n");
            sb.Append("  PassingTime: ").Append(PassingTime).Append("\n");
            sb.Append("  RaceTime: ").Append(RaceTime).Append("\n");
            sb.Append("  DriverId: ").Append(DriverId).Append("\n");
            sb.Append("  DriverName: ").Append(DriverName).Append("\n");
            sb.Append("  IsCurrentRunningLap: ").Append(IsCurrentRunningLap).Append("\n");
            // For a List, Append(object) writes the list type's name from object.ToString, not its
            // items, so sector contents do not appear in this text.
            sb.Append("  Sectors: ").Append(Sectors).Append("\n");
            sb.Append("  Speeds: ").Append(Speeds).Append("\n");
            // InOuts is rendered by PitInfo's own ToString, so what appears here depends on that
            // type.
            sb.Append("  InOuts: ").Append(InOuts).Append("\n");
            sb.Append("  IsUsed: ").Append(IsUsed).Append("\n");
            sb.Append("  TeamName: ").Append(TeamName).Append("\n");
            sb.Append("  Category: ").Append(Category).Append("\n");
            sb.Append("  Rank: ").Append(Rank).Append("\n");
            sb.Append("  BestLaptime: ").Append(BestLaptime).Append("\n");
            sb.Append("  BestOverallLaptime: ").Append(BestOverallLaptime).Append("\n");
            // The speed and sector arrays also print as their list type names, not as their
            // numbers.
            sb.Append("  BestCarSpeedArray: ").Append(BestCarSpeedArray).Append("\n");
            sb.Append("  BestOverallSpeedArray: ").Append(BestOverallSpeedArray).Append("\n");
            sb.Append("  BestCarSectorArray: ").Append(BestCarSectorArray).Append("\n");
            sb.Append("  BestOverallSectorArray: ").Append(BestOverallSectorArray).Append("\n");
            sb.Append("  Diff: ").Append(Diff).Append("\n");
            sb.Append("  Gap: ").Append(Gap).Append("\n");
            // TrackStatus is rendered by its own ToString.
            sb.Append("  TrackStatus: ").Append(TrackStatus).Append("\n");
            sb.Append("  IsRetired: ").Append(IsRetired).Append("\n");
            sb.Append("  MovingAverageLaptime: ").Append(MovingAverageLaptime).Append("\n");
            sb.Append("  IdealLaptime: ").Append(IdealLaptime).Append("\n");
            sb.Append("  VMax: ").Append(VMax).Append("\n");
            sb.Append("  SessionId: ").Append(SessionId).Append("\n");
            sb.Append("  LastLaptime: ").Append(LastLaptime).Append("\n");
            sb.Append("  LastPassingTime: ").Append(LastPassingTime).Append("\n");
            sb.Append("  LastRaceTime: ").Append(LastRaceTime).Append("\n");
            // SectionTimes and the two best section-time arrays are not part of this text.
            sb.Append("}\n");
            // A fresh string is built on every call; nothing is cached.
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Because the class has [DataContract], Newtonsoft.Json serializes only members marked
            // [DataMember], under the names given there, and omits nulls because of
            // EmitDefaultValue = false. The explicit interface properties are not serialized, so
            // the JSON holds the raw, unscaled values. SectionTimes and the two best section-time
            // arrays are included when they are set.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The `as` cast yields null for any other type, including null itself, and the typed
            // overload returns false for null. An instance of a subclass still passes the cast and
            // is compared on these properties only.
            return this.Equals(input as CarResult);
        }

        /// <summary>
        /// Returns true if CarResult instances are equal
        /// </summary>
        /// <param name="input">Instance of CarResult to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(CarResult input)
        {
            // No same-instance shortcut is taken, so comparing an object with itself still walks
            // every property below.
            if (input == null)
                return false;

            // Each scalar clause holds when both sides are null, through the lifted == on
            // nullables and strings, or when Equals agrees. Strings compare ordinally and are
            // case-sensitive. A double NaN compares equal to NaN here through Equals even though
            // == is false for it. Each list clause holds when both references match, which covers
            // both being null, or when both are non-null with the same items in the same order; a
            // null list and an empty list are therefore not equal. InOuts, TrackStatus and the
            // list items use their own types' Equals.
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
                    this.TeamName == input.TeamName ||
                    (this.TeamName != null &&
                    this.TeamName.Equals(input.TeamName))
                ) && 
                (
                    this.Category == input.Category ||
                    (this.Category != null &&
                    this.Category.Equals(input.Category))
                ) && 
                (
                    this.Rank == input.Rank ||
                    (this.Rank != null &&
                    this.Rank.Equals(input.Rank))
                ) && 
                (
                    this.BestLaptime == input.BestLaptime ||
                    (this.BestLaptime != null &&
                    this.BestLaptime.Equals(input.BestLaptime))
                ) && 
                (
                    this.BestOverallLaptime == input.BestOverallLaptime ||
                    (this.BestOverallLaptime != null &&
                    this.BestOverallLaptime.Equals(input.BestOverallLaptime))
                ) && 
                (
                    this.BestCarSpeedArray == input.BestCarSpeedArray ||
                    this.BestCarSpeedArray != null &&
                    input.BestCarSpeedArray != null &&
                    this.BestCarSpeedArray.SequenceEqual(input.BestCarSpeedArray)
                ) && 
                (
                    this.BestOverallSpeedArray == input.BestOverallSpeedArray ||
                    this.BestOverallSpeedArray != null &&
                    input.BestOverallSpeedArray != null &&
                    this.BestOverallSpeedArray.SequenceEqual(input.BestOverallSpeedArray)
                ) && 
                (
                    this.BestCarSectorArray == input.BestCarSectorArray ||
                    this.BestCarSectorArray != null &&
                    input.BestCarSectorArray != null &&
                    this.BestCarSectorArray.SequenceEqual(input.BestCarSectorArray)
                ) && 
                (
                    this.BestOverallSectorArray == input.BestOverallSectorArray ||
                    this.BestOverallSectorArray != null &&
                    input.BestOverallSectorArray != null &&
                    this.BestOverallSectorArray.SequenceEqual(input.BestOverallSectorArray)
                ) && 
                (
                    this.Diff == input.Diff ||
                    (this.Diff != null &&
                    this.Diff.Equals(input.Diff))
                ) && 
                (
                    this.Gap == input.Gap ||
                    (this.Gap != null &&
                    this.Gap.Equals(input.Gap))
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
                    this.MovingAverageLaptime == input.MovingAverageLaptime ||
                    (this.MovingAverageLaptime != null &&
                    this.MovingAverageLaptime.Equals(input.MovingAverageLaptime))
                ) && 
                (
                    this.IdealLaptime == input.IdealLaptime ||
                    (this.IdealLaptime != null &&
                    this.IdealLaptime.Equals(input.IdealLaptime))
                ) && 
                (
                    this.VMax == input.VMax ||
                    (this.VMax != null &&
                    this.VMax.Equals(input.VMax))
                ) && 
                (
                    this.SessionId == input.SessionId ||
                    (this.SessionId != null &&
                    this.SessionId.Equals(input.SessionId))
                ) && 
                (
                    this.LastLaptime == input.LastLaptime ||
                    (this.LastLaptime != null &&
                    this.LastLaptime.Equals(input.LastLaptime))
                ) && 
                (
                    this.LastPassingTime == input.LastPassingTime ||
                    (this.LastPassingTime != null &&
                    this.LastPassingTime.Equals(input.LastPassingTime))
                ) && 
                (
                    this.LastRaceTime == input.LastRaceTime ||
                    (this.LastRaceTime != null &&
                    this.LastRaceTime.Equals(input.LastRaceTime))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // After a few fields the running value exceeds the int range. unchecked makes it wrap
            // instead of throwing OverflowException if the project is built with overflow checking
            // turned on.
            unchecked // Overflow is fine, just wrap
            {
                // Starts at 41; each non-null field multiplies the running value by 59 and adds
                // that field's hash. For example, LapNumber 3 gives 41 * 59 + 3 = 2422 before
                // CarId is mixed in. All of these properties are settable, so changing one while
                // the object is a dictionary key or a set member makes it unfindable there.
                int hashCode = 41;
                // A null field is skipped entirely instead of adding a fixed value. The hashed
                // fields are the same ones Equals compares, so equal objects always get equal
                // hashes.
                if (this.LapNumber != null)
                    hashCode = hashCode * 59 + this.LapNumber.GetHashCode();
                if (this.CarId != null)
                    hashCode = hashCode * 59 + this.CarId.GetHashCode();
                if (this.CarNumber != null)
                    hashCode = hashCode * 59 + this.CarNumber.GetHashCode();
                if (this.Laptime != null)
                    hashCode = hashCode * 59 + this.Laptime.GetHashCode();
                if (this.PassingTime != null)
                    hashCode = hashCode * 59 + this.PassingTime.GetHashCode();
                if (this.RaceTime != null)
                    hashCode = hashCode * 59 + this.RaceTime.GetHashCode();
                if (this.DriverId != null)
                    hashCode = hashCode * 59 + this.DriverId.GetHashCode();
                if (this.DriverName != null)
                    hashCode = hashCode * 59 + this.DriverName.GetHashCode();
                if (this.IsCurrentRunningLap != null)
                    hashCode = hashCode * 59 + this.IsCurrentRunningLap.GetHashCode();
                // List items are folded in one by one in order, so reordering them changes the
                // hash, which matches the order-sensitive SequenceEqual. A null list and an empty
                // list both add nothing and hash alike even though Equals tells them apart; equal
                // hashes do not promise equality.
                if (this.Sectors != null)
                    foreach (var item in this.Sectors)
                        hashCode = hashCode * 59 + EqualityComparer<Model.SectorTime>.Default.GetHashCode(item);
                if (this.Speeds != null)
                    foreach (var item in this.Speeds)
                        hashCode = hashCode * 59 + EqualityComparer<Speed>.Default.GetHashCode(item);
                // This relies on PitInfo's GetHashCode agreeing with its Equals; otherwise equal
                // CarResults could hash differently.
                if (this.InOuts != null)
                    hashCode = hashCode * 59 + this.InOuts.GetHashCode();
                if (this.IsUsed != null)
                    hashCode = hashCode * 59 + this.IsUsed.GetHashCode();
                if (this.TeamName != null)
                    hashCode = hashCode * 59 + this.TeamName.GetHashCode();
                if (this.Category != null)
                    hashCode = hashCode * 59 + this.Category.GetHashCode();
                if (this.Rank != null)
                    hashCode = hashCode * 59 + this.Rank.GetHashCode();
                if (this.BestLaptime != null)
                    hashCode = hashCode * 59 + this.BestLaptime.GetHashCode();
                if (this.BestOverallLaptime != null)
                    hashCode = hashCode * 59 + this.BestOverallLaptime.GetHashCode();
                // The default comparer for float? returns 0 for a null item, but the running value
                // is still multiplied by 59, so the position of a null entry still affects the
                // result.
                if (this.BestCarSpeedArray != null)
                    foreach (var item in this.BestCarSpeedArray)
                        hashCode = hashCode * 59 + EqualityComparer<float?>.Default.GetHashCode(item);
                if (this.BestOverallSpeedArray != null)
                    foreach (var item in this.BestOverallSpeedArray)
                        hashCode = hashCode * 59 + EqualityComparer<float?>.Default.GetHashCode(item);
                // The sector arrays are hashed with their raw, unscaled values, the same values
                // Equals compares.
                if (this.BestCarSectorArray != null)
                    foreach (var item in this.BestCarSectorArray)
                        hashCode = hashCode * 59 + EqualityComparer<double?>.Default.GetHashCode(item);
                if (this.BestOverallSectorArray != null)
                    foreach (var item in this.BestOverallSectorArray)
                        hashCode = hashCode * 59 + EqualityComparer<double?>.Default.GetHashCode(item);
                if (this.Diff != null)
                    hashCode = hashCode * 59 + this.Diff.GetHashCode();
                if (this.Gap != null)
                    hashCode = hashCode * 59 + this.Gap.GetHashCode();
                // TrackStatus is hashed through its own GetHashCode.
                if (this.TrackStatus != null)
                    hashCode = hashCode * 59 + this.TrackStatus.GetHashCode();
                if (this.IsRetired != null)
                    hashCode = hashCode * 59 + this.IsRetired.GetHashCode();
                if (this.MovingAverageLaptime != null)
                    hashCode = hashCode * 59 + this.MovingAverageLaptime.GetHashCode();
                if (this.IdealLaptime != null)
                    hashCode = hashCode * 59 + this.IdealLaptime.GetHashCode();
                if (this.VMax != null)
                    hashCode = hashCode * 59 + this.VMax.GetHashCode();
                if (this.SessionId != null)
                    hashCode = hashCode * 59 + this.SessionId.GetHashCode();
                if (this.LastLaptime != null)
                    hashCode = hashCode * 59 + this.LastLaptime.GetHashCode();
                if (this.LastPassingTime != null)
                    hashCode = hashCode * 59 + this.LastPassingTime.GetHashCode();
                if (this.LastRaceTime != null)
                    hashCode = hashCode * 59 + this.LastRaceTime.GetHashCode();
                // The three section-time members are not mixed in, which keeps the hash consistent
                // with Equals.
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
            // The returned sequence is empty, so DataAnnotations validation always reports no
            // errors for this object; the only null checks are the ones in the public constructor.
            yield break;
        }

        //implementation of LorroRix.StrategyEngine ISeCarResult
        long LorroRix.StrategyEngine.ISe.Model.ISeCarResult.CarId
        {
            // This is an explicit interface member, reachable only through an ISeCarResult
            // reference. The public CarId stays a nullable long, while this view always yields a
            // long value.
            get
            {
                // A null here can only come from the JSON constructor or a setter, because the
                // public constructor rejects a null carId.
                return CarId ?? -1; //-1 == unknown car
            }
        }

        /// <summary>
        /// Rank is passed through unchanged, with no scaling and no default for null.
        /// </summary>
        int? LorroRix.StrategyEngine.ISe.Model.ISeCarResult.Rank
        {
            get
            {
                return Rank;
            }
        }

        double? LorroRix.StrategyEngine.ISe.Model.ISeCarResult.BestLaptime
        {
            get
            {
                // Null stays null; any other value is divided by 1000 on each read. For example,
                // 95432 becomes 95.432. The public BestLaptime keeps 95432, so mixing the two
                // views mixes scales.
                return BestLaptime == null ? null : ((double?)BestLaptime) / 1000;
            }
        }

        double? LorroRix.StrategyEngine.ISe.Model.ISeCarResult.BestOverallLaptime
        {
            get
            {
                // Scaled like BestLaptime; for example, 93100 becomes 93.1.
                return BestOverallLaptime == null ? null : ((double?)BestOverallLaptime) / 1000;
            }
        }

        IEnumerable<double> LorroRix.StrategyEngine.ISe.Model.ISeCarResult.BestCarSectorArray
        {
            get
            {
                // The returned sequence is null, not empty, when the stored list is null or empty,
                // so interface callers must check for null before iterating.
                return DivideList(BestCarSectorArray, 1000);
            }
        }
        IEnumerable<double> LorroRix.StrategyEngine.ISe.Model.ISeCarResult.BestOverallSectorArray
        {
            get
            {
                // Same conversion as the per-car sector array: a new array divided by 1000, or
                // null when there is nothing to convert.
                return DivideList(BestOverallSectorArray, 1000);
            }
        }

        double? LorroRix.StrategyEngine.ISe.Model.ISeCarResult.Diff
        {
            get
            {
                // Scaled like the lap times; the sign is kept, so for example -1250 becomes -1.25.
                return Diff == null ? null : ((double?)Diff) / 1000;
            }
        }

        double? LorroRix.StrategyEngine.ISe.Model.ISeCarResult.Gap
        {
            get
            {
                // Null stays null; for example, a Gap of 4500 reads as 4.5 through the interface.
                return Gap == null ? null : ((double?)Gap) / 1000;
            }
        }

        bool LorroRix.StrategyEngine.ISe.Model.ISeCarResult.IsRetired
        {
            get
            {
                // Null becomes false, so a car with no retirement information reads as not
                // retired.
                return IsRetired ?? false;
            }
        }

        double? LorroRix.StrategyEngine.ISe.Model.ISeCarResult.MovingAverageLaptime
        {
            get
            {
                // Same conversion by 1000 as the other times; for example, 96200 becomes 96.2.
                return MovingAverageLaptime == null ? null : ((double?)MovingAverageLaptime) / 1000;
            }
        }

        double? LorroRix.StrategyEngine.ISe.Model.ISeCarResult.IdealLaptime
        {
            get
            {
                // Same conversion by 1000; null passes through as null.
                return IdealLaptime == null ? null : ((double?)IdealLaptime) / 1000;
            }
        }

        /// <summary>
        /// Copies the list into a new array with every entry divided by value. A null entry becomes
        /// 0, so the indexes stay aligned with the source list. A null or empty list, or a zero
        /// divisor, returns null instead of an empty array. For example, [31200, null, 29850] with
        /// 1000 gives [31.2, 0, 29.85].
        /// </summary>
        private double[] DivideList(List<double?> list, double value)
        {
            double[] ret = null;
            // The zero check keeps the division from producing infinities, or NaN for zero
            // entries; the caller gets null instead.
            if(list != null && list.Count > 0 && value != 0)
            {
                // A new array is built on every call, so changes a caller makes to it never reach
                // the stored list.
                ret = new double[list.Count];
                for(int i = 0; i < list.Count; i++)
                {
                    // Replacing null with 0 before dividing means a missing sector reads as a time
                    // of 0.
                    ret[i] = (list[i] ?? 0) / value;
                }
            }
            // ret is still null here whenever the guard above rejected the input.
            return ret;
        }
    }
}

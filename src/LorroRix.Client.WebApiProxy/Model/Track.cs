/*
 * Holds one track's data as nullable, serializable properties and exposes the same data to the
 * strategy engine through ISeTrack. The optional-argument constructor copies each argument into
 * its property; ToString and ToJson render the current values, and Equals and GetHashCode read the
 * same eighteen properties, so equal instances hash alike. The explicit ISeTrack members read
 * those properties and turn missing values into fixed fallbacks (-1 for the id and length, zero or
 * false elsewhere). The protected helper properties carry no DataMember attribute, so the opt-in
 * data contract leaves them out of serialization.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using LorroRix.StrategyEngine.ISe.Model;
using System.Text.Json.Serialization;
using System.Text.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace LorroRix.Client.WebApiProxy.Model {
    /// <summary>
    /// Object representing a track
    /// </summary>
    [DataContract]
        public partial class Track :  IEquatable<Track>, IValidatableObject, ISeTrack
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Track" /> class.
        /// </summary>
        public Track(long? trackId = default(long?), string trackName = default(string), int? trackLength = default(int?), double? trackLaptime = default(double?), List<TrackSection> trackSections = default(List<TrackSection>), double? trackWidth = default(double?), double? driveThroughLostTime = default(double?), int? distanceIn = default(int?), int? distanceOut = default(int?), double? ratioIN = default(double?), double? ratioOUT = default(double?), int? pitlaneSpeed = default(int?), bool? isFLoutsideINOUT = default(bool?), double? timePitlane = default(double?), double? timeInPitlane = default(double?), double? timeOutPitlane = default(double?), double? timeTrackInRefCircuit = default(double?), double? timeTrackOutRefCircuit = default(double?))
        {
            // Every argument is optional, so a bare new Track() leaves all eighteen properties
            // null; nothing here checks ranges or consistency between values.
            this.TrackId = trackId;
            this.TrackName = trackName;
            this.TrackLength = trackLength;
            this.TrackLaptime = trackLaptime;
            // The list reference is stored as given, so the caller and this instance share one
            // List and later adds or removes on either side are seen by both.
            this.TrackSections = trackSections;
            this.TrackWidth = trackWidth;
            this.DriveThroughLostTime = driveThroughLostTime;
            this.DistanceIn = distanceIn;
            this.DistanceOut = distanceOut;
            this.RatioIN = ratioIN;
            this.RatioOUT = ratioOUT;
            this.PitlaneSpeed = pitlaneSpeed;
            this.IsFLoutsideINOUT = isFLoutsideINOUT;
            this.TimePitlane = timePitlane;
            this.TimeInPitlane = timeInPitlane;
            this.TimeOutPitlane = timeOutPitlane;
            this.TimeTrackInRefCircuit = timeTrackInRefCircuit;
            this.TimeTrackOutRefCircuit = timeTrackOutRefCircuit;
        }
        
        /// <summary>
        /// Gets or Sets TrackId
        /// </summary>
        [DataMember(Name="TrackId", EmitDefaultValue=false)]
        public long? TrackId { get; set; }

        /// <summary>
        /// Gets or Sets TrackName
        /// </summary>
        [DataMember(Name="TrackName", EmitDefaultValue=false)]
        public string TrackName { get; set; }

        /// <summary>
        /// Gets or Sets TrackLength
        /// </summary>
        [DataMember(Name="TrackLength", EmitDefaultValue=false)]
        public int? TrackLength { get; set; }

        /// <summary>
        /// Gets or Sets TrackLaptime
        /// </summary>
        [DataMember(Name="TrackLaptime", EmitDefaultValue=false)]
        public double? TrackLaptime { get; set; }

        /// <summary>
        /// Gets or Sets TrackSections
        /// </summary>
        [DataMember(Name="TrackSections", EmitDefaultValue=false)]
        public List<TrackSection> TrackSections { get; set; }

        /// <summary>
        /// Gets or Sets TrackWidth
        /// </summary>
        [DataMember(Name="TrackWidth", EmitDefaultValue=false)]
        public double? TrackWidth { get; set; }

        /// <summary>
        /// Gets or Sets DriveThroughLostTime
        /// </summary>
        [DataMember(Name="DriveThroughLostTime", EmitDefaultValue=false)]
        public double? DriveThroughLostTime { get; set; }

        /// <summary>
        /// Gets or Sets DistanceIn
        /// </summary>
        [DataMember(Name="DistanceIn", EmitDefaultValue=false)]
        public int? DistanceIn { get; set; }

        /// <summary>
        /// Gets or Sets DistanceOut
        /// </summary>
        [DataMember(Name="DistanceOut", EmitDefaultValue=false)]
        public int? DistanceOut { get; set; }

        /// <summary>
        /// Gets or Sets RatioIN
        /// </summary>
        [DataMember(Name="RatioIN", EmitDefaultValue=false)]
        public double? RatioIN { get; set; }

        /// <summary>
        /// Gets or Sets RatioOUT
        /// </summary>
        [DataMember(Name="RatioOUT", EmitDefaultValue=false)]
        public double? RatioOUT { get; set; }

        /// <summary>
        /// Gets or Sets PitlaneSpeed
        /// </summary>
        [DataMember(Name="PitlaneSpeed", EmitDefaultValue=false)]
        public int? PitlaneSpeed { get; set; }

        /// <summary>
        /// Gets or Sets IsFLoutsideINOUT
        /// </summary>
        [DataMember(Name="IsFLoutsideINOUT", EmitDefaultValue=false)]
        public bool? IsFLoutsideINOUT { get; set; }

        /// <summary>
        /// Gets or Sets TimePitlane
        /// </summary>
        [DataMember(Name="TimePitlane", EmitDefaultValue=false)]
        public double? TimePitlane { get; set; }

        /// <summary>
        /// Gets or Sets TimeInPitlane
        /// </summary>
        [DataMember(Name="TimeInPitlane", EmitDefaultValue=false)]
        public double? TimeInPitlane { get; set; }

        /// <summary>
        /// Gets or Sets TimeOutPitlane
        /// </summary>
        [DataMember(Name="TimeOutPitlane", EmitDefaultValue=false)]
        public double? TimeOutPitlane { get; set; }

        /// <summary>
        /// Gets or Sets TimeTrackInRefCircuit
        /// </summary>
        [DataMember(Name="TimeTrackInRefCircuit", EmitDefaultValue=false)]
        public double? TimeTrackInRefCircuit { get; set; }

        /// <summary>
        /// Gets or Sets TimeTrackOutRefCircuit
        /// </summary>
        [DataMember(Name="TimeTrackOutRefCircuit", EmitDefaultValue=false)]
        public double? TimeTrackOutRefCircuit { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Each property gets its own labelled line; StringBuilder appends nothing for a null
            // value, so a missing property shows as its label followed directly by a line break.
            var sb = new StringBuilder();
            sb.Append("class Track {\n");
            sb.Append("  TrackId: ").Append(TrackId).Append("\n");
            sb.Append("  TrackName: ").Append(TrackName).Append("\n");
            sb.Append("  TrackLength: ").Append(TrackLength).Append("\n");
            sb.Append("  TrackLaptime: ").Append(TrackLaptime).Append("\n");
            // List<T> does not override ToString, so this prints the list's type name rather than
            // the sections it holds.
            sb.Append("  TrackSections: ").Append(TrackSections).Append("\n");
            sb.Append("  TrackWidth: ").Append(TrackWidth).Append("\n");
            sb.Append("  DriveThroughLostTime: ").Append(DriveThroughLostTime).Append("\n");
            sb.Append("  DistanceIn: ").Append(DistanceIn).Append("\n");
            sb.Append("  DistanceOut: ").Append(DistanceOut).Append("\n");
            sb.Append("  RatioIN: ").Append(RatioIN).Append("\n");
            sb.Append("  RatioOUT: ").Append(RatioOUT).Append("\n");
            sb.Append("  PitlaneSpeed: ").Append(PitlaneSpeed).Append("\n");
            sb.Append("  IsFLoutsideINOUT: ").Append(IsFLoutsideINOUT).Append("\n");
            sb.Append("  TimePitlane: ").Append(TimePitlane).Append("\n");
            sb.Append("  TimeInPitlane: ").Append(TimeInPitlane).Append("\n");
            sb.Append("  TimeOutPitlane: ").Append(TimeOutPitlane).Append("\n");
            sb.Append("  TimeTrackInRefCircuit: ").Append(TimeTrackInRefCircuit).Append("\n");
            sb.Append("  TimeTrackOutRefCircuit: ").Append(TimeTrackOutRefCircuit).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Because the class carries [DataContract], Newtonsoft serializes only the
            // [DataMember] properties under their given names, and the explicit ISeTrack members
            // are skipped.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The as cast yields null for any non-Track argument, including a null reference,
            // which the typed overload then reports as unequal.
            return this.Equals(input as Track);
        }

        /// <summary>
        /// Returns true if Track instances are equal
        /// </summary>
        /// <param name="input">Instance of Track to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(Track input)
        {
            // A null argument can never match, even one compared against an instance whose
            // properties are all null.
            if (input == null)
                return false;

            // Each clause passes when == holds (both null, or equal values) or when this side is
            // non-null and Equals matches; the second test makes double.NaN equal to double.NaN,
            // which == alone rejects. TrackSections instead needs the same reference or two
            // non-null lists of equal length whose elements match pairwise in order through
            // TrackSection.Equals, so reordering sections breaks equality and a null list never
            // equals an empty one.
            return 
                (
                    this.TrackId == input.TrackId ||
                    (this.TrackId != null &&
                    this.TrackId.Equals(input.TrackId))
                ) && 
                (
                    this.TrackName == input.TrackName ||
                    (this.TrackName != null &&
                    this.TrackName.Equals(input.TrackName))
                ) && 
                (
                    this.TrackLength == input.TrackLength ||
                    (this.TrackLength != null &&
                    this.TrackLength.Equals(input.TrackLength))
                ) && 
                (
                    this.TrackLaptime == input.TrackLaptime ||
                    (this.TrackLaptime != null &&
                    this.TrackLaptime.Equals(input.TrackLaptime))
                ) && 
                (
                    this.TrackSections == input.TrackSections ||
                    this.TrackSections != null &&
                    input.TrackSections != null &&
                    this.TrackSections.SequenceEqual(input.TrackSections)
                ) && 
                (
                    this.TrackWidth == input.TrackWidth ||
                    (this.TrackWidth != null &&
                    this.TrackWidth.Equals(input.TrackWidth))
                ) && 
                (
                    this.DriveThroughLostTime == input.DriveThroughLostTime ||
                    (this.DriveThroughLostTime != null &&
                    this.DriveThroughLostTime.Equals(input.DriveThroughLostTime))
                ) && 
                (
                    this.DistanceIn == input.DistanceIn ||
                    (this.DistanceIn != null &&
                    this.DistanceIn.Equals(input.DistanceIn))
                ) && 
                (
                    this.DistanceOut == input.DistanceOut ||
                    (this.DistanceOut != null &&
                    this.DistanceOut.Equals(input.DistanceOut))
                ) && 
                (
                    this.RatioIN == input.RatioIN ||
                    (this.RatioIN != null &&
                    this.RatioIN.Equals(input.RatioIN))
                ) && 
                (
                    this.RatioOUT == input.RatioOUT ||
                    (this.RatioOUT != null &&
                    this.RatioOUT.Equals(input.RatioOUT))
                ) && 
                (
                    this.PitlaneSpeed == input.PitlaneSpeed ||
                    (this.PitlaneSpeed != null &&
                    this.PitlaneSpeed.Equals(input.PitlaneSpeed))
                ) && 
                (
                    this.IsFLoutsideINOUT == input.IsFLoutsideINOUT ||
                    (this.IsFLoutsideINOUT != null &&
                    this.IsFLoutsideINOUT.Equals(input.IsFLoutsideINOUT))
                ) && 
                (
                    this.TimePitlane == input.TimePitlane ||
                    (this.TimePitlane != null &&
                    this.TimePitlane.Equals(input.TimePitlane))
                ) && 
                (
                    this.TimeInPitlane == input.TimeInPitlane ||
                    (this.TimeInPitlane != null &&
                    this.TimeInPitlane.Equals(input.TimeInPitlane))
                ) && 
                (
                    this.TimeOutPitlane == input.TimeOutPitlane ||
                    (this.TimeOutPitlane != null &&
                    this.TimeOutPitlane.Equals(input.TimeOutPitlane))
                ) && 
                (
                    this.TimeTrackInRefCircuit == input.TimeTrackInRefCircuit ||
                    (this.TimeTrackInRefCircuit != null &&
                    this.TimeTrackInRefCircuit.Equals(input.TimeTrackInRefCircuit))
                ) && 
                (
                    this.TimeTrackOutRefCircuit == input.TimeTrackOutRefCircuit ||
                    (this.TimeTrackOutRefCircuit != null &&
                    this.TimeTrackOutRefCircuit.Equals(input.TimeTrackOutRefCircuit))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Repeated multiply-and-add quickly exceeds int range, so unchecked keeps wrap-around
            // from throwing in a checked build.
            unchecked // Overflow is fine, just wrap
            {
                // The value starts at 41 and each non-null property folds in as
                // hash*59+propertyHash; with only TrackId = 7 set, long 7 hashes to 7, giving
                // 41*59+7 = 2426.
                int hashCode = 41;
                // A null property is skipped entirely rather than mixed in as zero, so instances
                // that differ only in which properties are null can share a hash.
                if (this.TrackId != null)
                    hashCode = hashCode * 59 + this.TrackId.GetHashCode();
                if (this.TrackName != null)
                    hashCode = hashCode * 59 + this.TrackName.GetHashCode();
                if (this.TrackLength != null)
                    hashCode = hashCode * 59 + this.TrackLength.GetHashCode();
                if (this.TrackLaptime != null)
                    hashCode = hashCode * 59 + this.TrackLaptime.GetHashCode();
                    // Sections are folded one by one in list order, matching the order-sensitive
                    // SequenceEqual in Equals; a null element contributes 0 through the default
                    // comparer, and an empty list adds nothing, so it hashes like a null list.
                    if (this.TrackSections != null)
                    foreach (var section in this.TrackSections)
                        hashCode = hashCode * 59 + EqualityComparer<TrackSection>.Default.GetHashCode(section);
                if (this.TrackWidth != null)
                    hashCode = hashCode * 59 + this.TrackWidth.GetHashCode();
                if (this.DriveThroughLostTime != null)
                    hashCode = hashCode * 59 + this.DriveThroughLostTime.GetHashCode();
                if (this.DistanceIn != null)
                    hashCode = hashCode * 59 + this.DistanceIn.GetHashCode();
                if (this.DistanceOut != null)
                    hashCode = hashCode * 59 + this.DistanceOut.GetHashCode();
                if (this.RatioIN != null)
                    hashCode = hashCode * 59 + this.RatioIN.GetHashCode();
                if (this.RatioOUT != null)
                    hashCode = hashCode * 59 + this.RatioOUT.GetHashCode();
                if (this.PitlaneSpeed != null)
                    hashCode = hashCode * 59 + this.PitlaneSpeed.GetHashCode();
                if (this.IsFLoutsideINOUT != null)
                    hashCode = hashCode * 59 + this.IsFLoutsideINOUT.GetHashCode();
                if (this.TimePitlane != null)
                    hashCode = hashCode * 59 + this.TimePitlane.GetHashCode();
                if (this.TimeInPitlane != null)
                    hashCode = hashCode * 59 + this.TimeInPitlane.GetHashCode();
                if (this.TimeOutPitlane != null)
                    hashCode = hashCode * 59 + this.TimeOutPitlane.GetHashCode();
                if (this.TimeTrackInRefCircuit != null)
                    hashCode = hashCode * 59 + this.TimeTrackInRefCircuit.GetHashCode();
                if (this.TimeTrackOutRefCircuit != null)
                    hashCode = hashCode * 59 + this.TimeTrackOutRefCircuit.GetHashCode();
                // Every property is settable and feeds this hash, so changing one while the
                // instance sits in a HashSet or serves as a dictionary key leaves it unreachable
                // there.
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
            // Yielding no results means data-annotation validation reports every Track as valid,
            // whatever its properties hold.
            yield break;
        }

        /// <summary>
        /// The ISeTrack members are implemented explicitly, so they are reachable only through an
        /// ISeTrack reference and can share names with the public nullable properties without
        /// clashing.
        /// </summary>
        long ISeTrack.Id
        {
            get => Id;
        }
        /// <summary>
        /// A missing TrackId becomes -1 for the engine; derived classes can read the same non-null
        /// value through this protected property.
        /// </summary>
        protected long Id => TrackId ?? -1;
        string ISeTrack.Name
        {
            get => Name;
        }
        protected string Name => TrackName;
        int ISeTrack.Length
        {
            get => Length;
        }
        /// <summary>
        /// Like Id, a missing length is reported as -1, not zero.
        /// </summary>
        protected int Length => TrackLength ?? -1;
        double ISeTrack.Laptime
        {
            get => Laptime;
        }
        /// <summary>
        /// GetValueOrDefault turns a missing lap time into 0.0.
        /// </summary>
        protected double Laptime => TrackLaptime.GetValueOrDefault();
        double ISeTrack.DriveThroughLostTime
        {
            // Inside an explicit interface member the bare name resolves to the class's public
            // nullable property, not back to this getter, so there is no recursion; null becomes
            // 0.
            get => DriveThroughLostTime.GetValueOrDefault();
        }
        int ISeTrack.DistanceIn
        {
            get => DistanceIn.GetValueOrDefault();
        }
        int ISeTrack.DistanceOut
        {
            get => DistanceOut.GetValueOrDefault();
        }
        double ISeTrack.RatioIN
        {
            get => RatioIN.GetValueOrDefault();
        }
        double ISeTrack.RatioOUT
        {
            get => RatioOUT.GetValueOrDefault();
        }
        double ISeTrack.PitlaneSpeed
        {
            // The int? is divided as a double, so the result keeps its fraction: 80 becomes
            // 22.222…; a null speed stays null through the lifted division and is then reported as
            // 0.
            get => (PitlaneSpeed / 3.6).GetValueOrDefault();
        }
        bool ISeTrack.IsFLoutsideINOUT
        {
            // A missing flag is reported to the engine as false.
            get => IsFLoutsideINOUT.GetValueOrDefault();
        }
        double ISeTrack.TimePitlane
        {
            get => TimePitlane.GetValueOrDefault();
        }
        double ISeTrack.TimeInPitlane
        {
            get => TimeInPitlane.GetValueOrDefault();
        }
        double ISeTrack.TimeOutPitlane
        {
            get => TimeOutPitlane.GetValueOrDefault();
        }
        double ISeTrack.TimeTrackInRefCircuit
        {
            get => TimeTrackInRefCircuit.GetValueOrDefault();
        }
        double ISeTrack.TimeTrackOutRefCircuit
        {
            get => TimeTrackOutRefCircuit.GetValueOrDefault();
        }
    }
}

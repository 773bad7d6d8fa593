using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using Formatting = Newtonsoft.Json.Formatting;

namespace LorroRix.Client.WebApiProxy.Model {
    /// <summary>
    /// Object representing a trackSection
    /// </summary>
    [DataContract]
        public partial class TrackSection :  IEquatable<TrackSection>, IValidatableObject
    {
        /// <summary>
        /// Gets or Sets TrackSectionType
        /// </summary>
        [DataMember(Name="TrackSectionType", EmitDefaultValue=false)]
        public TrackSectionType? TrackSectionType { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="TrackSection" /> class.
        /// </summary>
        /// <param name="trackSectionName">trackSectionName.</param>
        /// <param name="trackSectionType">trackSectionType.</param>
        /// <param name="trackSectionStart">trackSectionStart.</param>
        /// <param name="trackSectionEnd">trackSectionEnd.</param>
        /// <param name="trackSectionColor">trackSectionColor.</param>
        public TrackSection(string trackSectionName = default(string), TrackSectionType? trackSectionType = default(TrackSectionType?), double? trackSectionStart = default(double?), double? trackSectionEnd = default(double?), string trackSectionColor = default(string))
        {
            // Every argument is stored without checks, so a start beyond the end or a missing
            // colour is accepted as given.
            this.TrackSectionName = trackSectionName;
            this.TrackSectionType = trackSectionType;
            this.TrackSectionStart = trackSectionStart;
            this.TrackSectionEnd = trackSectionEnd;
            this.TrackSectionColor = trackSectionColor;
        }
        
        /// <summary>
        /// Gets or Sets TrackSectionName
        /// </summary>
        [DataMember(Name="TrackSectionName", EmitDefaultValue=false)]
        public string TrackSectionName { get; set; }

        /// <summary>
        /// Gets or Sets TrackSectionStart
        /// </summary>
        [DataMember(Name="TrackSectionStart", EmitDefaultValue=false)]
        public double? TrackSectionStart { get; set; }

        /// <summary>
        /// Gets or Sets TrackSectionEnd
        /// </summary>
        [DataMember(Name="TrackSectionEnd", EmitDefaultValue=false)]
        public double? TrackSectionEnd { get; set; }

        /// <summary>
        /// Gets or Sets TrackSectionColor
        /// </summary>
        [DataMember(Name="TrackSectionColor", EmitDefaultValue=false)]
        public string TrackSectionColor { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Null members are printed as an empty value after their label.
            var sb = new StringBuilder();
            sb.Append("class TrackSection {\n");
            sb.Append("  TrackSectionName: ").Append(TrackSectionName).Append("\n");
            // The enum prints by its member name; an unset type prints as empty.
            sb.Append("  TrackSectionType: ").Append(TrackSectionType).Append("\n");
            sb.Append("  TrackSectionStart: ").Append(TrackSectionStart).Append("\n");
            sb.Append("  TrackSectionEnd: ").Append(TrackSectionEnd).Append("\n");
            sb.Append("  TrackSectionColor: ").Append(TrackSectionColor).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Members that are null are omitted from the JSON because of EmitDefaultValue=false.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // Any argument that is not a TrackSection, including null, is cast to null and
            // compares as unequal.
            return this.Equals(input as TrackSection);
        }

        /// <summary>
        /// Returns true if TrackSection instances are equal
        /// </summary>
        /// <param name="input">Instance of TrackSection to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(TrackSection input)
        {
            // Guards the member reads below from throwing on a null argument.
            if (input == null)
                return false;

            // Each member is equal when both sides hold the same value or both are null. A null on
            // only one side makes the sections unequal.
            return 
                (
                    this.TrackSectionName == input.TrackSectionName ||
                    (this.TrackSectionName != null &&
                    this.TrackSectionName.Equals(input.TrackSectionName))
                ) && 
                (
                    this.TrackSectionType == input.TrackSectionType ||
                    (this.TrackSectionType != null &&
                    this.TrackSectionType.Equals(input.TrackSectionType))
                ) && 
                (
                    this.TrackSectionStart == input.TrackSectionStart ||
                    (this.TrackSectionStart != null &&
                    this.TrackSectionStart.Equals(input.TrackSectionStart))
                ) && 
                (
                    this.TrackSectionEnd == input.TrackSectionEnd ||
                    (this.TrackSectionEnd != null &&
                    this.TrackSectionEnd.Equals(input.TrackSectionEnd))
                ) && 
                (
                    this.TrackSectionColor == input.TrackSectionColor ||
                    (this.TrackSectionColor != null &&
                    this.TrackSectionColor.Equals(input.TrackSectionColor))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // unchecked keeps the running multiply from throwing OverflowException when it passes
            // int range; the value simply wraps.
            unchecked // Overflow is fine, just wrap
            {
                // Starts from 41 and folds each non-null member in with factor 59. A section with
                // every member null hashes to 41.
                int hashCode = 41;
                if (this.TrackSectionName != null)
                    hashCode = hashCode * 59 + this.TrackSectionName.GetHashCode();
                if (this.TrackSectionType != null)
                    hashCode = hashCode * 59 + this.TrackSectionType.GetHashCode();
                if (this.TrackSectionStart != null)
                    hashCode = hashCode * 59 + this.TrackSectionStart.GetHashCode();
                if (this.TrackSectionEnd != null)
                    hashCode = hashCode * 59 + this.TrackSectionEnd.GetHashCode();
                if (this.TrackSectionColor != null)
                    hashCode = hashCode * 59 + this.TrackSectionColor.GetHashCode();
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
            // No rules are checked; validation always yields no results.
            yield break;
        }
    }

}

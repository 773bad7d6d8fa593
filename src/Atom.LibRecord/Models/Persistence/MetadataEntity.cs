/*
 * A serializable metadata record with an id, a type string, an optional payload and a start time.
 * It also has an optional end time and a locked flag.
 */
using System;
using Newtonsoft.Json;

namespace Atom.LibRecord.Models.Persistence
{
    public class MetadataEntity
    {
        public MetadataEntity()
        {
        }

        public Guid Id { get; set; }

        /// <summary>
        /// Type starts as an empty string rather than null.
        /// </summary>
        public string Type { get; set; } = string.Empty;

        /// <summary>
        /// Required.Default lets the JSON omit this property or give it as null without failing
        /// deserialization.
        /// </summary>
        [JsonProperty(Required = Required.Default)]
        public string Data { get; set; }

        public DateTime Timestamp { get; set; }

        [JsonProperty(Required = Required.Default)]
        public DateTime? TimestampEnd { get; set; }

        [JsonProperty(Required = Required.Default)]
        public bool IsLocked { get; set; }
    }
}

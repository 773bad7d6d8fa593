/*
 * Persisted settings of one stream: its identifier, display name, source URL and tags.
 * Newtonsoft.Json attributes control how missing or null values are handled when this is
 * deserialized.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Atom.LibRecord.Models.Persistence
{
    public class StreamEntity
    {
        private Guid _id;
        private string _name;
        /// <summary>
        /// Starts as an empty string, so a fresh instance never reports a null URL.
        /// </summary>
        private string _url = string.Empty;
        private List<string> _tags = new List<string>();

        public Guid Id
        {
            get => _id;
            set => _id = value;
        }

        /// <summary>
        /// Required.Default lets the property be absent or null in the JSON.
        /// </summary>
        [JsonProperty(Required = Required.Default)]
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public string StreamUrl
        {
            get => _url;
            set => _url = value;
        }
        
        /// <summary>
        /// DisallowNull lets the JSON omit the property, which keeps the empty list, but makes
        /// deserialization fail if it is explicitly null.
        /// </summary>
        [JsonProperty(Required = Required.DisallowNull)]
        public List<string> Tags
        {
            get => _tags;
            set => _tags = value;
        }
    }
}

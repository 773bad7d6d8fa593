/*
 * Holds one point of an audio level series: a time stamp and a level, which GetAudioLevelEdges
 * sets to 0 for silence and 1 for sound. The data contract serializes the private fields in order,
 * time stamp first and then level.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Atom.Core;

namespace Atom.Media
{
    [DataContract]
    public class AudioLevel : ICloneable
    {
        [DataMember(Order = 1)]
        private DateTime _timeStamp;

        [DataMember(Order = 2)]
        private double _level;

        [SuppressMessage("ReSharper", "ConvertToAutoPropertyWithPrivateSetter")]
        [SuppressMessage("ReSharper", "ConvertToAutoProperty")]
        public DateTime TimeStamp
        {
            get => this._timeStamp;
            set => this._timeStamp = value;
        }

        [SuppressMessage("ReSharper", "ConvertToAutoPropertyWithPrivateSetter")]
        [SuppressMessage("ReSharper", "ConvertToAutoProperty")]
        public double Level
        {
            get => this._level;
            set => this._level = value;
        }

        public AudioLevel()
        {
        }

        /// <summary>
        /// Both fields are value types, so the copy shares no state with the original.
        /// </summary>
        public object Clone()
        {
            return new AudioLevel()
            {
                _timeStamp = this._timeStamp,
                _level = this.Level
            };
        }
    }
}

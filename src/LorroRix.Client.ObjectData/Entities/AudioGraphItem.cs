/*
 * Holds one audio stream's entry for a graph view: an identity, a display name and a colour, a
 * series of time-stamped sample values, and flags for recording, detected sound, solo and mute.
 * Only IsSolo and IsMute raise change notifications through the view-model base, and they do so
 * only when the value really changes. A bound view is not told when any other property changes.
 */
using Atom.Mvp.Wpf;
using System;
using System.Collections.Generic;

namespace LorroRix.Client.ObjectData.Entities
{
    public struct AudioGraphValue
    {
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// A null value is a time stamp that carries no sample.
        /// </summary>
        public double? Value { get; set; }
    }
    public class AudioGraphItem : ViewModelBase
    {
        private bool _isSolo;

        private bool _isMute;


        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Color { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// Index converted to double, read again on every get, so it always follows Index.
        /// </summary>
        public double IndexDouble => Index;

        public List<AudioGraphValue> Data { get; set; }

        public bool IsRecord { get; set; }

        public bool IsSoundDetected { get; set; }

        public bool IsSolo
        {
            get { return _isSolo; }
            set
            {
                // Equal values are skipped, so setting the same state again raises no
                // notification.
                if (_isSolo != value)
                {
                    _isSolo = value;
                    OnPropertyChanged("IsSolo");
                }
            }
        }

        public bool IsMute
        {
            get { return _isMute; }
            set
            {
                if (_isMute != value)
                {
                    _isMute = value;
                    OnPropertyChanged("IsMute");
                }
            }
        }

        /// <summary>Url of the stream's next recorded file, played when the current one ends.</summary>
        public string NextUrl { get; set; }
    }
}

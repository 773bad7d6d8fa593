/*
 * Holds one data-stream configuration for a session: the configuration text and a stream type kept
 * as a plain int. Each setter works only while the base class reports the object editable, and
 * every set raises a change notification. Clone copies the three fields into a new instance
 * without going through the setters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Atom.Mvp;
using LorroRix.ObjectData.Types;

namespace LorroRix.ObjectData
{
    [DataContract]
    public class DataStreamConfig : ReadOnlyViewModelBase
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        public DataStreamConfig()
        {
        }
    
        #region Member Variables
        /// <summary>
        /// The DataMember attributes sit on the fields, so serialization reads and writes them
        /// directly and bypasses the read-only check in the setters.
        /// </summary>
        [DataMember(Order = 1)]
        private long _sessionId;
        [DataMember(Order = 2)]
        private string _config;
        [DataMember(Order = 3)]
        private int _eDataStreamType;
        #endregion

        #region Properties

        public long SessionId
        {
            get { return _sessionId; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _sessionId = value;
                OnPropertyChanged(nameof(SessionId));
            }
        }

        public string Config
        {
            get { return _config; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                _config = value;
                OnPropertyChanged(nameof(Config));
            }
        }

        /// <summary>
        /// The type is stored as a raw int, so any value is accepted without a range check.
        /// </summary>
        public int EDataStreamType
        {
            get { return _eDataStreamType; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                _eDataStreamType = value;
                OnPropertyChanged(nameof(EDataStreamType));
            }
        }
        #endregion

        #region System.ICloneable Implementation

        public override object Clone()
        {
            return new DataStreamConfig
            {
                _sessionId = _sessionId,
                _config = _config,
                _eDataStreamType = _eDataStreamType,
            };
        }

        #endregion
    }
}

/*
 * Describes a ghost by short name, icon and offset time, with read-only-guarded setters.
 * ClearCacheValues builds a reduced copy marked through _isOverride, while Clone makes a full copy
 * of the three serialized values. Static helpers write and read a ghost list as JSON with
 * DataContractJsonSerializer and return null on null input or any failure.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Atom.Core.Editors;
using Atom.Mvp;
using System.ComponentModel;
using System.Runtime.Serialization.Json;
using System.IO;
using LorroRix.StaticData;

namespace LorroRix.ObjectData
{
    /// <summary>
    /// The ghost info
    /// </summary>
    [DataContract]
    public class Ghost : ReadOnlyViewModelBase
    {
        #region Fields

        // just for DataMember order
        [DataMember(Order = 1)]
        private string _shortName;
        [DataMember(Order = 2)]
        private double? _offsetTime;
        [DataMember(Order = 3)]
        private GhostIcon _icon;

        #endregion

        #region Properties

		/// <summary>
        /// the ghost short name
        /// </summary>
		[DisplayName("Short Name")]
        [global::System.ComponentModel.Description("The short name of the ghost (must be unique and no more than 5 characters).")]
		[Browsable(true)]
        [PropertyOrder(1)]
		public string ShortName
		{
			get{return this._shortName;}
			set
			{
                if (IsReadOnly) { throw GetNoEditableException(); }
				this._shortName = value;
				OnPropertyChanged("ShortName");
			}
		}

        /// <summary>
        /// the icon
        /// </summary>
        [DisplayName("Icon")]
        [global::System.ComponentModel.Description("The icon shown for the ghost.")]
        [Browsable(true)]
        [PropertyOrder(2)]
        public GhostIcon Icon
        {
            get { return this._icon; }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                this._icon = value;
                OnPropertyChanged("Icon");
            }
        }

        /// <summary>
        /// the time offset
        /// </summary>
        [DisplayName("Time offset")]
        [global::System.ComponentModel.Description("The time offset of the ghost (in seconds), added to the drive through time for the track.")]
        [Browsable(true)]
        [PropertyOrder(3)]
        public double? OffsetTime
        {
            get { return this._offsetTime; }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                this._offsetTime = value;
                OnPropertyChanged("OffsetTime");
            }
        }


        /// <summary>
        /// Set only by ClearCacheValues. It is neither a data member nor copied by Clone, so
        /// deserialized ghosts and clones report IsLocal as true.
        /// </summary>
        private bool _isOverride;

        /// <summary>
        /// False for the copy ClearCacheValues makes (what a car keeps for its class's ghost); a
        /// ghost its class defines is local. Not stored.
        /// </summary>
        [IgnoreDataMember]
        [Browsable(false)]
        public bool IsLocal => !_isOverride;

        #endregion

        #region Other
        /// <summary>
        /// Copy with only the values a car keeps for a ghost of its class (short name and offset);
        /// the icon stays the class's.
        /// </summary>
        public Ghost ClearCacheValues()
        {
            // The icon is left at its default value, and _isOverride is set so IsLocal reads
            // false.
            return new Ghost() { _shortName = this._shortName, _offsetTime = this._offsetTime, _isOverride = true };
        }

        public static string SerializeGhostsToJSON(IEnumerable<Ghost> ghosts)
        {
            // Null input returns null; any exception while writing also returns null through the
            // catch.
            if (ghosts == null) return null;

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(List<Ghost>));
                    serializer.WriteObject(ms, ghosts);
                    byte[] jsonBytes = ms.ToArray();
                    return Encoding.UTF8.GetString(jsonBytes, 0, jsonBytes.Length);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static List<Ghost> DeSerializeGhostsToJSON(string ghosts)
        {
            // Only null is checked here. An empty string reaches ReadObject, fails, and still
            // comes back as null through the catch.
            if (ghosts == null) return null;

            try
            {
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(ghosts)))
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(List<Ghost>));
                    // The as cast yields null if the parsed object is not a List<Ghost>.
                    return serializer.ReadObject(ms) as List<Ghost>;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region ICloneable implementation
        public override object Clone()
        {
            // Copies only the three serialized fields and drops _isOverride, so cloning a
            // ClearCacheValues copy gives a ghost whose IsLocal is true.
            Ghost g = new Ghost()
            {
                _shortName = this._shortName,
                _offsetTime = this._offsetTime,
                _icon = this._icon
            };

            return g;
        }
        #endregion

        /// <summary>
        /// to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Concatenation treats a null short name as empty, giving "Ghost "; a short name of
            // "G1" gives "Ghost G1".
            return "Ghost " + _shortName;
        }
    }
}

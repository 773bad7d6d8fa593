/*
 * Track holds a circuit's settings, persisted as private fields through DataContract member order,
 * and exposes them as properties for a property grid. Each setter throws once IsReadOnly is true
 * and raises a change notification. Setters that feed the computed pitlane and drive-through times
 * also re-announce those values, and the IN/OUT distance setters move the matching track sections.
 * Clone makes a deep copy, UpdateFrom pulls another track's stored values into this instance, and
 * Lock makes it read-only. Static helpers convert section lists to and from JSON, and two lookups
 * key sections by timing or speed codes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Atom.Core.Editors;
using Atom.Mvp;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;
using System;

namespace LorroRix.ObjectData
{
	/// <summary>
	/// Persisted state lives in the private fields, not the properties, so the serialized data is
	/// defined by the DataMember Order values below; the computed properties are excluded from it.
	/// </summary>
	[DataContract]
	public class Track : ReadOnlyViewModelBase, IEntity
	{
		/// <summary>
		/// Ending the server gives the name of an event's copy of a track; an exported or imported
		/// track loses it.
		/// </summary>
		public const string EXPORTED_TRACK_POSTFIX = " (Event)";

		#region Fields
		//Persisted Fields
		[DataMember(Order = 1)]
		private long _trackId;

		[DataMember(Order = 2)]
		private string _trackName;

		[DataMember(Order = 3)]
		private int _trackLength;

		[DataMember(Order = 4)]
		private bool _isDefault;

		[DataMember(Order = 5)]
		private double _trackLaptime;

		[DataMember(Order = 6)]
		private byte[] _kmlFile;

		[DataMember(Order = 7)]
		private byte[] _disFile;

		[DataMember(Order = 8)]
		private ObservableCollection<TrackSection> _trackSections;

		[DataMember(Order = 9)]
		private long? _parentId;

		/// <summary>
		/// The initializers for width, ratios and pitlane speed apply to instances made with new
		/// Track(). Clone builds on such an instance and then overwrites them.
		/// </summary>
		[DataMember(Order = 10)]
		private double _trackWidth = 10;

		[DataMember(Order = 12)]
		private int _distanceIn;

		[DataMember(Order = 13)]
		private int _distanceOut;

		[DataMember(Order = 14)]
		private double _ratioIN = 1;

		[DataMember(Order = 15)]
		private double _ratioOUT = 1;

		[DataMember(Order = 16)]
		private int _pitlaneSpeed = 80;

		[DataMember(Order = 17)]
		private string _loopsMapping;
		
		[DataMember(Order = 18)]
		private double _disFileOffset;

		[DataMember(Order = 19)]
		private string _extraSectionsMapping;

		/// <summary>
		/// Starting with an empty collection lets the section helpers below find no sections
		/// instead of a null list on a fresh track.
		/// </summary>
		public Track()
		{
			_trackSections = new ObservableCollection<TrackSection>();
		}
		#endregion

		#region Properties
		[Browsable(false)]
		public long TrackId
		{
			get { return _trackId; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				_trackId = value;
				OnPropertyChanged("TrackId");
			}
		}

		[DisplayName("Track name")]
		[Description("Track name")]
		[Category("Track")]
		[PropertyOrderAttribute(1)]
		[Browsable(true)]
		public string TrackName
		{
			get { return _trackName; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				_trackName = value;
				OnPropertyChanged("TrackName");
			}
		}

		[DisplayName("Track length")]
		[Description("Track length")]
		[Category("Track")]
		[PropertyOrderAttribute(2)]
		[Browsable(true)]
		public int TrackLength
		{
			get { return _trackLength; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				_trackLength = value;
				OnPropertyChanged("TrackLength");
				NotifyAllComputedField();
			}
		}

		[DisplayName("Track width")]
		[Description("Track width")]
		[Category("Track")]
		[PropertyOrderAttribute(3)]
		[Browsable(true)]
		public double TrackWidth
		{
			get { return _trackWidth; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				// Clamps the width: 0 falls back to the default 10, anything below 2 (negatives
				// included) becomes 2, and anything above 200 becomes 200. For example, 1.5 gives
				// 2 and 250 gives 200.
				if (value == 0)
					value = 10;
				else if (value < 2)
					value = 2;
				else if (value > 200)
					value = 200;
				_trackWidth = value;
				OnPropertyChanged("TrackWidth");
			}
		}

		[Browsable(false)]
		public bool IsDefault
		{
			get { return _isDefault; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				_isDefault = value;
				OnPropertyChanged("IsDefault");
			}
		}

		[DisplayName("Lap time")]
		[Description("Reference Laptime for this track")]
		[Category("Track")]
		[PropertyOrderAttribute(4)]
		[Browsable(true)]
		public double TrackLaptime
		{
			get { return _trackLaptime; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				_trackLaptime = value;
				OnPropertyChanged("TrackLaptime");
				NotifyAllComputedField();
			}
		}

		/// <summary>
		/// KML file for the track.
		/// </summary>
		[DisplayName("Geospatial data")]
		[Description("Geospacial data file (.kml)")]
		[Category("Track")]
		[PropertyOrderAttribute(6)]
		[Browsable(true)]
		public byte[] KmlFile
		{
			get { return _kmlFile; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				_kmlFile = value;
				OnPropertyChanged("KmlFile");
			}
		}

		/// <summary>
		/// Dis file for the track.
		/// </summary>
		[DisplayName("Distance file")]
		[Description("Distance file (.dis)")]
		[PropertyOrderAttribute(7)]
		[Category("Track")]
		[Browsable(true)]
		public byte[] DisFile
		{
			get { return _disFile; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				_disFile = value;
				OnPropertyChanged("DisFile");
			}
		}
		/// <summary>
		/// Offset applied to the distance file.
		/// </summary>
		[DisplayName("Distance file offset")]
		[Description("Offset applied to the distance file. (0 if it start on the FL)")]
		[PropertyOrderAttribute(8)]
		[Category("Track")]
		[Browsable(true)]
		public double DisFileOffset
		{
			get { return _disFileOffset; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				_disFileOffset = value;
				OnPropertyChanged("DisFileOffset");
			}
		}

		/// <summary>
		/// All the track sections.
		/// </summary>
		[DisplayName("Track Sectors")]
		[Description("Track sectors")]
		[Category("Sectors")]
		[PropertyOrderAttribute(20)]
		[Browsable(true)]
		public ObservableCollection<TrackSection> TrackSections
		{
			get { return _trackSections; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				// The incoming sequence is copied into a new collection, so later changes to the
				// caller's collection do not reach this track.
				_trackSections = new ObservableCollection<TrackSection>(value);
				OnPropertyChanged("TrackSections");
			}
		}

		[DisplayName("IN")]
		[Description("Distance of the IN compare to the kml start position (in m)")]
		[Category("Track")]
		[PropertyOrderAttribute(5)]
		[Browsable(true)]
		public int DistanceIn
		{
			get { return _distanceIn; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				// Negative distances are stored as 0. The value must be stored before
				// UpdateSection, which reads _distanceIn to move the IN section.
				if (value < 0)
					value = 0;
				_distanceIn = value;
				OnPropertyChanged("DistanceIn");
				NotifyAllComputedField();
				UpdateSection(TrackSectionType.IN);
			}
		}

		[DisplayName("OUT")]
		[Description("Distance of the OUT compare to the kml start position (in m)")]
		[Category("Track")]
		[PropertyOrderAttribute(6)]
		[Browsable(true)]
		public int DistanceOut
		{
			get { return _distanceOut; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				// Same clamp as DistanceIn; UpdateSection then moves the OUT section to the new
				// _distanceOut.
				if (value < 0)
					value = 0;
				_distanceOut = value;
				OnPropertyChanged("DistanceOut");
				NotifyAllComputedField();
				UpdateSection(TrackSectionType.OUT);
			}
		}

		[DisplayName("Ratio Inlap")]
		[Description("Inlaptime / Laptime ratio. The sum of Ratio Inlap + Ratio Outlap should be arround 2 when cars pit just before or just after the finish line and arround 1 when cars pit in the middle of the lap.")]
		[Category("Track")]
		[PropertyOrderAttribute(7)]
		[Browsable(true)]
		public double RatioIN
		{
			get { return _ratioIN; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				// Negative ratios become 0, so DriveThroughLostTime and TimeTrackInRefCircuit
				// never use a negative ratio.
				if (value < 0)
					value = 0;
				_ratioIN = value;
				OnPropertyChanged("RatioIN");
				NotifyAllComputedField();
			}
		}

		[DisplayName("Ratio Outlap")]
		[Description("Outlaptime / Laptime ratio. The sum of Ratio Inlap + Ratio Outlap should be arround 2 when cars pit just before or just after the finish line and arround 1 when cars pit in the middle of the lap.")]
		[Category("Track")]
		[PropertyOrderAttribute(8)]
		[Browsable(true)]
		public double RatioOUT
		{
			get { return _ratioOUT; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				if (value < 0)
					value = 0;
				_ratioOUT = value;
				OnPropertyChanged("RatioOUT");
				NotifyAllComputedField();
			}
		}

		[DisplayName("Pitlane speed")]
		[Description("Pitlane speed limit in km/h")]
		[Category("Track")]
		[PropertyOrderAttribute(9)]
		[Browsable(true)]
		public int PitlaneSpeed
		{
			get { return _pitlaneSpeed; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				// Zero or negative speeds become 1 km/h, so the pitlane time formulas below never
				// divide by zero.
				if (value <= 0)
					value = 1;
				_pitlaneSpeed = value;
				OnPropertyChanged("PitlaneSpeed");
				NotifyAllComputedField();
			}
		}

		/// <summary>
		/// Loops mapping.
		/// </summary>
		[DisplayName("Loops mapping")]
		[Description("Mapping between a feeds loop and a lorrorix code.")]
		[Category("Track")]
		[Browsable(false)]
		public string LoopsMapping
		{
			get { return _loopsMapping; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				_loopsMapping = value;
				OnPropertyChanged("LoopsMapping");
			}
		}

		/// <summary>
		/// Extra section mapping.
		/// </summary>
		[DisplayName("Extra section mapping")]
		[Description("Mapping between a feeds extra section and a lorrorix code.")]
		[Category("Track")]
		[Browsable(false)]
		public string ExtraSectionsMapping
		{
			get { return _extraSectionsMapping; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				_extraSectionsMapping = value;
				OnPropertyChanged("ExtraSectionsMapping");
			}
		}

		/// <summary>
		/// Background image of the live map; not stored, so null (no image) unless set.
		/// </summary>
		[Browsable(false)]
		[IgnoreDataMember]
		public byte[] Image { get; set; }

		[Browsable(false)]
		public long? ParentId
		{
			get { return _parentId; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				_parentId = value;
				OnPropertyChanged("ParentId");
			}
		}

		#endregion

		#region IEntity Implementation

		[Browsable(false)]
		[IgnoreDataMember]
		public object Key
		{
			get { return _trackId; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();
				// A null key is ignored. Any other value is unboxed to long, so a boxed value of
				// another type, such as an int, throws InvalidCastException.
				if (value == null)
					return;
				_trackId = (long)value;
				OnPropertyChanged("Key");
			}
		}


		[Browsable(false)]
		[IgnoreDataMember]
		public bool IsNewEntity
		{
			// An id of zero or below counts as a new entity.
			get { return _trackId <= 0; }
		}

		[Browsable(false)]
		[IgnoreDataMember]
		public bool IsFLoutsideINOUT
		{
			// True when IN is at or before OUT, measured from the kml start. The pit lane then
			// does not cross the finish line, and the pitlane formulas pick their branch from
			// this.
			get { return DistanceIn <= DistanceOut; }
		}

		[DisplayName("Pitlane time")]
		[Description("Time in s between IN and OUT in pitlane")]
		[Category("Track")]
		[PropertyOrderAttribute(10)]
		[Browsable(true)]
		[ReadOnly(true)]
		[IgnoreDataMember]
		public double TimePitlane
		{
			get
			{
				// PitlaneSpeed / 3.6 turns km/h into m/s. With IN 100, OUT 500 and 80 km/h, the
				// time is 400 / 22.2 = 18 s. With IN 4800, OUT 200 and a length of 5000, the lane
				// wraps past the start, giving (200 + 5000 - 4800) / 22.2 = 18 s.
				if (this.IsFLoutsideINOUT)
					return (DistanceOut - DistanceIn) / (PitlaneSpeed / 3.6);
				else
					return (DistanceOut + TrackLength - DistanceIn) / (PitlaneSpeed / 3.6);
			}
		}

		[DisplayName("Pitlane IN time")]
		[Description("Time in s between IN and FL in pitlane")]
		[Category("Track")]
		[PropertyOrderAttribute(11)]
		[Browsable(true)]
		[ReadOnly(true)]
		[IgnoreDataMember]
		public double TimeInPitlane
		{
			get
			{
				// Without a finish-line crossing, the total is split evenly between the IN and OUT
				// parts. Otherwise, the IN part runs from IN to the track length: with IN 4800,
				// length 5000 and 80 km/h, that is 200 / 22.2 = 9 s.
				if (IsFLoutsideINOUT)
					return TimePitlane / 2;
				else
					return (TrackLength - DistanceIn) / (PitlaneSpeed / 3.6);
			}
		}

		[DisplayName("Pitlane OUT time")]
		[Description("Time in s between FL and OUT in pitlane")]
		[Category("Track")]
		[PropertyOrderAttribute(12)]
		[Browsable(true)]
		[ReadOnly(true)]
		[IgnoreDataMember]
		public double TimeOutPitlane
		{
			get
			{
				// In the wrapping case, the OUT part runs from the line (distance 0) to OUT: with
				// OUT 200 at 80 km/h, that is 9 s.
				if (IsFLoutsideINOUT)
					return TimePitlane / 2;
				else
					return DistanceOut / (PitlaneSpeed / 3.6);
			}
		}

		[DisplayName("Drive through")]
		[Description("Time lost during a drive through (in seconds)")]
		[Category("Track")]
		[PropertyOrderAttribute(13)]
		[Browsable(true)]
		[ReadOnly(true)]
		public double DriveThroughLostTime
		{
			get
			{
				// The ratio sum is expected near 1 when the lane avoids the line and near 2 when
				// it crosses, so 1 or 2 is subtracted. With ratios 0.6 and 0.55 and a 90 s lap in
				// the first case, the loss is 0.15 × 90 = 13.5 s. Ratios 1.1 and 1.05 in the
				// second case give the same.
				if (IsFLoutsideINOUT)
					return (RatioIN + RatioOUT - 1) * TrackLaptime;
				else
					return (RatioIN + RatioOUT - 2) * TrackLaptime;
			}
		}

		[DisplayName("Track IN time")]
		[Description("Time between FL and IN (in seconds)")]
		[Category("Track")]
		[PropertyOrderAttribute(14)]
		[Browsable(true)]
		[ReadOnly(true)]
		public double TimeTrackInRefCircuit
		{
			// The inlap time (RatioIN × lap time) minus its pitlane part leaves the on-track part.
			// With ratio 1.1, a 90 s lap and 9 s in the lane, that is 99 - 9 = 90 s.
			get { return (RatioIN * TrackLaptime) - TimeInPitlane; }
		}

		[DisplayName("Track OUT time")]
		[Description("Time between OUT and FL (in seconds)")]
		[Category("Track")]
		[PropertyOrderAttribute(15)]
		[Browsable(true)]
		[ReadOnly(true)]
		public double TimeTrackOutRefCircuit
		{
			// Mirrors TimeTrackInRefCircuit for the outlap, using RatioOUT and TimeOutPitlane.
			get { return (RatioOUT * TrackLaptime) - TimeOutPitlane; }
		}


		/// <summary>
		/// Writes the sections with the List&lt;TrackSection&gt; JSON contract and decodes the
		/// bytes as UTF-8. Any serializer failure is swallowed and reported as null, so callers
		/// must check for null.
		/// </summary>
		public static string SerializeTrackSectionsToJSON(IEnumerable<TrackSection> trackSections)
		{
			try
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					(new DataContractJsonSerializer(typeof(List<TrackSection>))).WriteObject(memoryStream, trackSections);
					byte[] json = memoryStream.ToArray();
					return Encoding.UTF8.GetString(json, 0, json.Length);
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Every failure returns null, including a null input (GetBytes throws inside the try) and
		/// malformed JSON. A result that is not a List&lt;TrackSection&gt; also comes back as null
		/// through the as cast.
		/// </summary>
		public static List<TrackSection> DeSerializeTrackSectionsToJSON(string trackSections)
		{
			try
			{
				using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(trackSections)))
				{
					return (new DataContractJsonSerializer(typeof(List<TrackSection>))).ReadObject(memoryStream) as List<TrackSection>;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		#endregion

		#region public Methods

		/// <summary>
		/// Only sections of the requested type are taken, ordered by start distance, so only one
		/// switch case applies per call. Intermediary sections get consecutive codes from 101 in
		/// start order: the first three become 101, 102 and 103. Every other case maps to one fixed
		/// key, so when several sections share that type the one with the largest start overwrites
		/// the rest.
		/// </summary>
		public Dictionary<TimeType, TrackSection> GetTrackSectionTimeTypes(TrackSectionType typeSection)
		{
			Dictionary<TimeType, TrackSection> sectionTimeTypes = new Dictionary<TimeType, TrackSection>();

			if (_trackSections == null)
				return sectionTimeTypes;

			// Codes are cast straight to TimeType, so a long run of intermediaries yields values
			// whether or not TimeType defines them.
			int currentSection = 101;


			var listTrackSections = from t in _trackSections
									where t.TrackSectionType == typeSection
									orderby t.TrackSectionStart
									select t;

			foreach (TrackSection section in listTrackSections)
			{
				switch (section.TrackSectionType)
				{
					case TrackSectionType.Intermediary:
						sectionTimeTypes[(TimeType)currentSection] = section;
						currentSection += 1;
						break;
					case TrackSectionType.IN:
						sectionTimeTypes[TimeType.IN] = section;
						break;
					case TrackSectionType.OUT:
						sectionTimeTypes[TimeType.OUT] = section;
						break;
					case TrackSectionType.PacelapSection:
						sectionTimeTypes[TimeType.Pace] = section;
						break;
					case TrackSectionType.CordonSection:
						sectionTimeTypes[TimeType.Cordon] = section;
						break;
					default:
						break;
				}
			}
			return sectionTimeTypes;
		}

		/// <summary>
		/// Speed sections are numbered 1, 2, … and Acceleration sections 101, 102, … in start
		/// order. A call passes a single type, so only one counter advances.
		/// </summary>
		public Dictionary<SpeedType, TrackSection> GetTrackSectionSpeedTypes(TrackSectionType typeSection)
		{
			Dictionary<SpeedType, TrackSection> sectionSpeedTypes = new Dictionary<SpeedType, TrackSection>();

			if (_trackSections == null)
				return sectionSpeedTypes;

			int currentSectionSpeed = 1;
			int currentSectionDeceleration = 101;


			var listTrackSections = from t in _trackSections
									where t.TrackSectionType == typeSection
									orderby t.TrackSectionStart
									select t;

			foreach (TrackSection section in listTrackSections)
			{
				switch (section.TrackSectionType)
				{
					case TrackSectionType.Speed:
						sectionSpeedTypes[(SpeedType)currentSectionSpeed] = section;
						currentSectionSpeed += 1;
						break;
					case TrackSectionType.Acceleration:
						sectionSpeedTypes[(SpeedType)currentSectionDeceleration] = section;
						currentSectionDeceleration += 1;
						break;
					default:
						break;
				}
			}


			return sectionSpeedTypes;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Announces every stored property except TrackId, IsDefault and ParentId, then the
		/// computed values. UpdateFrom relies on this after replacing fields directly.
		/// </summary>
		public void NotifyAllPropertyChanged()
		{
			SendPropertyChanged("TrackLaptime");
			SendPropertyChanged("TrackLength");
			SendPropertyChanged("TrackName");
			SendPropertyChanged("TrackSections");
			SendPropertyChanged("DisFile");
			SendPropertyChanged("DisFileOffset");
			SendPropertyChanged("KmlFile");
			SendPropertyChanged("TrackWidth");
			SendPropertyChanged("DriveThroughLostTime");
			SendPropertyChanged("DistanceIn");
			SendPropertyChanged("DistanceOut");
			SendPropertyChanged("RatioIN");
			SendPropertyChanged("RatioOUT");
			SendPropertyChanged("PitlaneSpeed");
			SendPropertyChanged("LoopsMapping");
			SendPropertyChanged("ExtraSectionsMapping");
			NotifyAllComputedField();
		}

		/// <summary>
		/// Return the default distance file based on 1 - 999 m
		/// </summary>
		public byte[] GetDefaultDisFile()
		{
			// Builds the lines "1" through "999", each ended by "\n", giving 999 lines in total.
			string defaultDis = string.Empty;
			for (int i = 1; i < 1000; i++)
			{
				defaultDis = defaultDis + i.ToString() + "\n";
			}

			return Encoding.UTF8.GetBytes(defaultDis);
		}

		public override object Clone()
		{
			// The object initializer writes the private fields directly, bypassing the setters.
			// This skips their read-only checks, clamps and notifications, so values are copied
			// exactly as stored. Image is not copied.
			Track track = new Track()
			{
				_trackId = this._trackId,
				_trackName = this._trackName,
				_trackLength = this._trackLength,
				_isDefault = this._isDefault,
				_trackLaptime = this._trackLaptime,
				_parentId = this._parentId,
				_trackWidth = this._trackWidth,
				_disFileOffset = this._disFileOffset,
				_distanceIn = this._distanceIn,
				_distanceOut = this._distanceOut,
				_ratioIN = this._ratioIN,
				_ratioOUT = this._ratioOUT,
				_pitlaneSpeed = this._pitlaneSpeed,
				_loopsMapping = this._loopsMapping,
				_extraSectionsMapping = this._extraSectionsMapping,
			};


			// The byte arrays are copied element by element, so the clone and the source never
			// share a buffer.
			if (_kmlFile != null)
			{
				track._kmlFile = new byte[_kmlFile.Length];
				Array.Copy(_kmlFile, track._kmlFile, _kmlFile.Length);
			}

			if (_disFile != null)
			{
				track._disFile = new byte[_disFile.Length];
				Array.Copy(_disFile, track._disFile, _disFile.Length);
			}

			// Each section is cloned through TrackSection.Clone, so editing a section of the copy
			// leaves the source untouched.
			if (this.TrackSections != null)
			{
				track._trackSections = new ObservableCollection<TrackSection>(this.TrackSections.Select(x => x.Clone() as TrackSection));
			}

			return track;

		}
		/// <summary>
		/// Takes the stored values of another version of this track (a server update) in place, so
		/// whoever holds this instance sees them; a read-only track too.
		/// </summary>
		public void UpdateFrom(Track track)
		{
			// Cloning first means this instance ends up sharing no arrays or sections with the
			// given track. Assigning the fields directly skips the setters' read-only checks,
			// which is why a locked track can be updated. Image keeps its current value.
			var c = (Track)track.Clone();
			_trackId = c._trackId; _trackName = c._trackName; _trackLength = c._trackLength; _isDefault = c._isDefault;
			_trackLaptime = c._trackLaptime; _kmlFile = c._kmlFile; _disFile = c._disFile; _trackSections = c._trackSections;
			_parentId = c._parentId; _trackWidth = c._trackWidth; _distanceIn = c._distanceIn; _distanceOut = c._distanceOut;
			_ratioIN = c._ratioIN; _ratioOUT = c._ratioOUT; _pitlaneSpeed = c._pitlaneSpeed; _loopsMapping = c._loopsMapping;
			_disFileOffset = c._disFileOffset; _extraSectionsMapping = c._extraSectionsMapping;
			NotifyAllPropertyChanged();
		}

		/// <summary>
		/// Makes the track read-only, as the tracks a manager holds; edits go through a writable copy.
		/// </summary>
		public void Lock()
		{
			// No method in this class sets the flag back to false.
			_isReadOnly = true;
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Lists the properties derived from the length, lap time, distances, ratios and pitlane
		/// speed. Setters of those inputs call this so bound views refresh the derived values.
		/// </summary>
		private void NotifyAllComputedField()
		{
			SendPropertyChanged("TimeInPitlane");
			SendPropertyChanged("TimeOutPitlane");
			SendPropertyChanged("TimePitlane");
			SendPropertyChanged("TimeTrackInRefCircuit");
			SendPropertyChanged("TimeTrackOutRefCircuit");
			SendPropertyChanged("DriveThroughLostTime");
		}

		/// <summary>
		/// Finds the first section of the given type and moves its start to the newly stored
		/// distance, setting its end to 0. If no such section exists, or it already starts there,
		/// nothing changes. For example, setting DistanceIn to 150 moves an IN section starting at
		/// 120 to 150.
		/// </summary>
		private void UpdateSection(TrackSectionType sectionType)
		{
			if (_trackSections != null)
			{
				switch (sectionType)
				{
					case TrackSectionType.IN:
						{
							TrackSection pitin = (from x in _trackSections where x.TrackSectionType == TrackSectionType.IN select x).FirstOrDefault();
							if (pitin != null && pitin.TrackSectionStart != _distanceIn)
							{
								pitin.TrackSectionStart = _distanceIn;
								pitin.TrackSectionEnd = 0;
							}
						}
						break;
					case TrackSectionType.OUT:
						{
							TrackSection pitout = (from x in _trackSections where x.TrackSectionType == TrackSectionType.OUT select x).FirstOrDefault();
							if (pitout != null && pitout.TrackSectionStart != _distanceOut)
							{
								pitout.TrackSectionStart = _distanceOut;
								pitout.TrackSectionEnd = 0;
							}
						}
						break;
					default:
						break;
				}
			}
		}

		#endregion
	}
}

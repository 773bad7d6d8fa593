/*
 * Holds the server's settings for client communication, media recording and audio analysis, the
 * database location and auto-sessions, plus the current session and event ids. Each public
 * property carries ComponentModel attributes so a property-grid style editor can group and
 * describe it, and a DataMember order for DataContract serialization. The database path falls back
 * to a per-machine default: the constructor seeds it, the getter substitutes it for blank values,
 * and CheckUrlDatabase resets the field when IsValidDatabaseURL rejects it. Equals compares every
 * public property, so a new property needs a line there too.
 */
namespace LorroRix.ObjectData
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.IO;
	using System.Runtime.Serialization;
	using Atom.Core;
	using LorroRix.StaticData;

	/// <summary>
	/// Provide a way to control the server.
	/// </summary>
	[Serializable]
	[DataContract]
	public class LorroRixConfig : Cloneable, IEquatable<LorroRixConfig>
	{
		#region Properties

		/// <summary>
		/// Serialization order comes from each DataMember Order, not from source position;
		/// CamBoxEnabled is Order 7 although it is declared after Orders 8 and 9.
		/// </summary>
		[Category("Communication")]
		[DisplayName("Port")]
		[Description("TCP Port used for client connection")]
		[Browsable(true)]
		[DataMember(Order = 1)]
		public ushort WcfPortServer
		{
			get { return _wcfPortServer; }
			set { _wcfPortServer = value; }
		}

		[Category("Communication")]
		[DisplayName("URI")]
		[Description("Server URI used for client connection")]
		[Browsable(true)]
		[DataMember(Order = 2)]
		public string WcfUriServer
		{
			get { return _wcfUriServer; }
			set { _wcfUriServer = value; }
		}

		[Category("Communication")]
		[DisplayName("Max buffer pool size")]
		[Description("Maximal buffer pool size in bytes.")]
		[Browsable(true)]
		[DataMember(Order = 3)]
		public long MaxBufferPoolSize
		{
			get { return _maxBufferPoolSize; }
			set { _maxBufferPoolSize = value; }
		}

		[Category("Communication")]
		[DisplayName("Use raw messages")]
		[Description("Allow the use of raw messages when sending them to all clients.")]
		[Browsable(true)]
		[DataMember(Order = 4)]
		public bool UseRawMessages
		{
			get { return _useRawMessages; }
			set { _useRawMessages = value; }
		}

		[Category("Communication")]
		[DisplayName("Max parallelism")]
		[Description("Max degree of parallelism when sending messages to all clients.")]
		[Browsable(true)]
		[DataMember(Order = 5)]
		public int MaxDegreeOfParallelism
		{
			get { return _maxDegreeOfParallelism; }
			set { _maxDegreeOfParallelism = value; }
		}

		[Category("Miscellaneous")]
		[DisplayName("Minimum version")]
		[Description("Minimum version requirement for the client")]
		[Browsable(true)]
		[DataMember(Order = 6)]
		public string MinimumVersion
		{
			get { return _minimumVersion; }
			set { _minimumVersion = value; }
		}

		/// <summary>
		/// Browsable(false) hides the two id counters from the editor while they are still
		/// serialized and compared in Equals.
		/// </summary>
		[Browsable(false)]
		[DataMember(Order = 8)]
		public long CurrentSessionId
		{
			get { return _currentSessionId; }
			set { _currentSessionId = value; }
		}

		[Browsable(false)]
		[DataMember(Order = 9)]
		public long CurrentEventId
		{
			get { return _currentEventId; }
			set { _currentEventId = value; }
		}


		[Category("Media recording")]
		[DisplayName("Enable media recording")]
		[Description("Enable the media recording.")]
		[Browsable(true)]
		[DataMember(Order = 7)]
		public bool CamBoxEnabled
		{
			get { return _camBoxEnabled; }
			set { _camBoxEnabled = value; }
		}

		[Category("Media recording")]
		[DisplayName("Silence detection threshold (dB)")]
		[Description("Threshold in dB below which the recorded audio is treated as silence. The value must be negative dB.")]
		[Browsable(true)]
		[DataMember(Order = 10)]
		public int AudioSilenceThreshold
		{
			get { return _audioSilenceThreshold; }
			set { _audioSilenceThreshold = value; }
		}

		[Category("Media recording")]
		[DisplayName("Minimum silence duration (s)")]
		[Description("Minimal duration of a silence between audio sections, in seconds.")]
		[Browsable(true)]
		[DataMember(Order = 11)]
		public double AudioMinSilenceDuration
		{
			get { return _audioMinSilenceDuration; }
			set { _audioMinSilenceDuration = value; }
		}

		[Category("Media recording")]
		[DisplayName("Minimum audio duration (s)")]
		[Description("Minimal duration of a non-silent audio section, in seconds.")]
		[Browsable(true)]
		[DataMember(Order = 12)]
		public double AudioMinDuration
		{
			get { return _audioMinDuration; }
			set { _audioMinDuration = value; }
		}

		[Category("Database")]
		[DisplayName("Path")]
		[Description("Path of the database.")]
		[Browsable(true)]
		[DataMember(Order = 13)]
		public string UrlDataBase
		{
			// A null, empty or whitespace-only field reads as the default path, so setting "  "
			// and reading back gives the default path, and serialization through this getter
			// writes the default instead of the blank.
			get
			{
				if (string.IsNullOrWhiteSpace(_urlDataBase))
				{
					return _defaultDatabasePath;
				}
				return _urlDataBase;
			}

			set { _urlDataBase = value; }
		}

		[Category("Session")]
		[DisplayName("Enable AutoSession")]
		[Description("Enable the auto-session creation.")]
		[Browsable(true)]
		[DataMember(Order = 14)]
		public bool AutoSessionEnabled
		{
			get { return _autoSessionEnabled; }
			set { _autoSessionEnabled = value; }
		}

		[Category("Session")]
		[DisplayName("AutoSession Filter")]
		[Description("Filter for the auto-session.")]
		[Browsable(false)]
		[DataMember(Order = 15)]
		public string AutoSessionFilter
		{
			get { return _autoSessionFilter; }
			set { _autoSessionFilter = value; }
		}

		[Category("Media recording")]
		[DisplayName("Records path")]
		[Description("Path to the storage of the recorded media.")]
		[Browsable(true)]
		[DataMember(Order = 16)]
		public string RecordPath
		{
			get { return _recordPath; }
			set { _recordPath = value; }
		}

		/// <summary>
		/// Range(1, 16) is only checked when a DataAnnotations validator runs over the object; the
		/// setter itself stores any value, for example 0 or 32.
		/// </summary>
		[Category("Media recording")]
		[DisplayName("Analysis parallelism")]
		[Description("Number of parallel processes for analysis.")]
		[Browsable(true)]
		[DataMember(Order = 17)]
		[Range(1, 16)]
		public int AnalysisThreads
		{
			get { return _analysisThreads; }
			set { _analysisThreads = value; }
		}

		[Category("Media recording")]
		[DisplayName("Enable Speech-to-text")]
		[Description("Enable the speech-to-text analysis.")]
		[Browsable(true)]
		[DataMember(Order = 18)]
		public bool EnableSpeechToText
		{
			get { return _enableSpeechToText; }
			set { _enableSpeechToText = value; }
		}

		[Category("Media recording")]
		[DisplayName("Speech-to-text sampling rate")]
		[Description("Sampling rate for speech-to-text analysis.")]
		[Browsable(true)]
		[DataMember(Order = 19)]
		public SamplingRate SamplingRate
		{
			get { return _samplingRate; }
			set { _samplingRate = value; }
		}

		[Category("Media recording")]
		[DisplayName("Recording timeout (s)")]
		[Description("Recording is restarted if stream data doesn't come after this timeout (seconds).")]
		[Browsable(true)]
		[DataMember(Order = 20)]
		public int RecordingTimeout
		{
			get { return _recordingTimeout; }
			set { _recordingTimeout = value; }
		}

		#endregion

		#region constructors

		/// <summary>
		/// Seeds the database field so a fresh instance already points at the per-machine default;
		/// every other default comes from the field initializers below.
		/// </summary>
		public LorroRixConfig()
		{
			_urlDataBase = _defaultDatabasePath;
		}

		#endregion

		#region methods

		/// <summary>
		/// Succeeds only when the path is non-blank, has an extension and names an existing file:
		/// an existing C:\Data\LorroRix.db passes, while C:\Data\LorroRix fails for lack of an
		/// extension even if such a file exists. Any exception thrown while inspecting the path is
		/// returned as a failure carrying its message instead of propagating.
		/// </summary>
		public static Result IsValidDatabaseURL(string dbPath)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(dbPath) && Path.HasExtension(dbPath) &&
				    File.Exists(dbPath))
				{
					return Result.Ok(); // Already created
				}
				else
				{
					return Result.Fail("Invalid database path");
				}
			}
			catch (Exception e)
			{
				return Result.Fail("IsValidDatabaseURL error: " + e.Message);
			}
		}

		/// <summary>
		/// A null argument gives false. The two duration doubles match within 0.0001, so 2.0 and
		/// 2.00005 are equal but 2.0 and 2.0002 are not; every other property uses ==, which makes
		/// string settings ordinal and case-sensitive. UrlDataBase is compared through its getter,
		/// so a blank path equals the default path.
		/// </summary>
		public bool Equals(LorroRixConfig other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}

			return
				Math.Abs(other.AudioMinDuration - AudioMinDuration) < 0.0001 &&
				Math.Abs(other.AudioMinSilenceDuration - AudioMinSilenceDuration) < 0.0001 &&
				other.AudioSilenceThreshold == AudioSilenceThreshold &&
				other.CamBoxEnabled == CamBoxEnabled &&
				other.CurrentEventId == CurrentEventId &&
				other.CurrentSessionId == CurrentSessionId &&
				other.MaxBufferPoolSize == MaxBufferPoolSize &&
				other.MaxDegreeOfParallelism == MaxDegreeOfParallelism &&
				other.MinimumVersion == MinimumVersion &&
				other.UrlDataBase == UrlDataBase &&
				other.UseRawMessages == UseRawMessages &&
				other.WcfPortServer == WcfPortServer &&
				other.WcfUriServer == WcfUriServer &&
				other.AutoSessionEnabled == AutoSessionEnabled &&
				other.AutoSessionFilter == AutoSessionFilter &&
				other.RecordPath == RecordPath &&
				other.AnalysisThreads == AnalysisThreads &&
				other.EnableSpeechToText == EnableSpeechToText &&
				other.SamplingRate == SamplingRate &&
				other.RecordingTimeout == RecordingTimeout;
		}

		/// <summary>
		/// Checks the raw field rather than the UrlDataBase getter, so a blank field or a path to a
		/// missing file is replaced by the default; the default path itself is not checked for
		/// existence.
		/// </summary>
		public void CheckUrlDatabase()
		{
			if (IsValidDatabaseURL(_urlDataBase).IsFailure)
			{
				_urlDataBase = _defaultDatabasePath;
			}
		}

		#endregion
		#region private fields

		/// <summary>
		/// Holds the %LocalAppData% token unexpanded, so it must be expanded before it can serve as
		/// a file-system path.
		/// </summary>
		public const string DefaultMediaRecordPath = @"%LocalAppData%\Trackside\LorroRix\Media\Record";

		/// <summary>
		/// Computed once per process when the type is initialized; it is static and not
		/// serialized, so a deserialized config uses the value of the receiving machine.
		/// </summary>
		private static readonly string _defaultDatabasePath = PathTools.GetApplicationLocalAppDataPath("Database", false) + @"\LorroRix.db";
		private string _minimumVersion = "1.0.0";
		private ushort _wcfPortServer = 6000;
		private string _wcfUriServer = "LorroRixRemote";
		/// <summary>
		/// 512 * 1024 * 1024 = 536,870,912 bytes (512 MiB), evaluated as an int constant before
		/// widening to long; a product above int.MaxValue, such as 4096 * 1024 * 1024, would fail
		/// to compile as a constant overflow.
		/// </summary>
		private long _maxBufferPoolSize = 512 * 1024 * 1024;
		private bool _useRawMessages = true;
		private int _maxDegreeOfParallelism = 4;
		private bool _camBoxEnabled;
		/// <summary>
		/// Default of -60 dB; the setter stores any int unchanged, so keeping the value negative as
		/// the property description asks rests with whoever sets it.
		/// </summary>
		private int _audioSilenceThreshold = -60;
		private double _audioMinSilenceDuration = 2.0;
		private double _audioMinDuration = 0.5;
		private string _urlDataBase;
		private long _currentEventId;
		private long _currentSessionId;
		private bool _autoSessionEnabled;
		private string _autoSessionFilter;
		/// <summary>
		/// Left null by default, unlike the database path, which has a fallback in its getter.
		/// </summary>
		private string _recordPath;
		private int _analysisThreads = 4;
		private bool _enableSpeechToText = false;
		/// <summary>
		/// Starts at the SamplingRate enum's zero value because no initializer is given.
		/// </summary>
		private SamplingRate _samplingRate;
		/// <summary>
		/// 300 seconds, that is five minutes without stream data before recording restarts.
		/// </summary>
		private int _recordingTimeout = 300;

		#endregion
	}
}

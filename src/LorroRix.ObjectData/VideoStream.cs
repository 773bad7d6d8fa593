/*
 * Holds the settings of one media stream tied to a race. These are its name, URL or path, stream
 * type, recording and live-play flags, race start offset, and an optional car number and language.
 * While the inherited IsReadOnly is true, every setter throws the exception built by
 * GetNoEditableException. Otherwise it stores the value and calls OnPropertyChanged with the
 * property name. The nine private fields carry DataMember orders 1 to 9, so the serialized shape
 * comes from the fields rather than the properties, and Clone copies those same fields.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Atom.Core.Editors;
using Atom.Mvp;
using LorroRix.StaticData;

namespace LorroRix.ObjectData;

[DataContract]
public class VideoStream : ReadOnlyViewModelBase
{
	/// <summary>
	/// Identity of the stream. The constructor fills it with a new Guid, and Clone copies it, so a
	/// copy keeps the same identity as its source.
	/// </summary>
	[DataMember(Order = 1)]
	private Guid _videoStreamId;

	[DataMember(Order = 2)]
	private string _videoStreamName;

	[DataMember(Order = 3)]
	private string _videoStreamUri;

	[DataMember(Order = 4)]
	private bool _autoRecord;

	[DataMember(Order = 5)]
	private bool _keepLivePlaying;

	[DataMember(Order = 6)]
	private int _raceStartTime;

	[DataMember(Order = 7)]
	private MediaStreamType _streamType;

	[DataMember(Order = 8)]
	private string _carNumber;

	[DataMember(Order = 9)]
	private Language _language;

	public Guid VideoStreamId
	{
		get
		{
			return _videoStreamId;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_videoStreamId = value;
			OnPropertyChanged("VideoStreamId");
		}
	}

	/// <summary>
	/// The PropertyOrder values do not follow declaration order. StreamType has 11, so wherever
	/// these values order the properties it falls between the name (10) and the URL (12).
	/// </summary>
	[DisplayName("Media stream name")]
	[Description("The media stream name (must be unique).")]
	[Browsable(true)]
	[PropertyOrder(10)]
	public string VideoStreamName
	{
		get
		{
			return _videoStreamName;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_videoStreamName = value;
			OnPropertyChanged("VideoStreamName");
		}
	}

	[DisplayName("Media stream URL")]
	[Description("The URL or path to the media stream.")]
	[Browsable(true)]
	[PropertyOrder(12)]
	public string VideoStreamUri
	{
		get
		{
			return _videoStreamUri;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_videoStreamUri = value;
			OnPropertyChanged("VideoStreamUri");
		}
	}

	[DisplayName("Record stream")]
	[Description("Record the media stream when the record is on.")]
	[Browsable(true)]
	[PropertyOrder(13)]
	public bool AutoRecord
	{
		get
		{
			return _autoRecord;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_autoRecord = value;
			OnPropertyChanged("AutoRecord");
		}
	}

	/// <summary>
	/// Browsable(false) hides this flag from property editors that honor that attribute. It is
	/// still serialized and cloned like the other fields.
	/// </summary>
	[DisplayName("Keep live playing")]
	[Description("If the media is a live stream, keep it playing when the data stream is paused.")]
	[Browsable(false)]
	[PropertyOrder(14)]
	public bool KeepLivePlaying
	{
		get
		{
			return _keepLivePlaying;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_keepLivePlaying = value;
			OnPropertyChanged("KeepLivePlaying");
		}
	}

	/// <summary>
	/// Signed offset in milliseconds, as the Description states. Media that begins 5 seconds before
	/// the race start gives 5000, and media that begins 2 seconds after gives -2000. The setter
	/// accepts any int unchanged.
	/// </summary>
	[DisplayName("Race start time (ms)")]
	[Description("Position on the media of the race start in milliseconds. \nIf the media starts BEFORE the race start, the value will be positive. \nIf the media starts AFTER the race start, the value will be negative.")]
	[Browsable(true)]
	[PropertyOrder(15)]
	public int RaceStartTime
	{
		get
		{
			return _raceStartTime;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_raceStartTime = value;
			OnPropertyChanged("RaceStartTime");
		}
	}

	[DisplayName("Stream type")]
	[Description("Type of the media stream.")]
	[Browsable(true)]
	[PropertyOrder(11)]
	public MediaStreamType StreamType
	{
		get
		{
			return _streamType;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_streamType = value;
			OnPropertyChanged("StreamType");
		}
	}

	[DisplayName("Car number")]
	[Description("Car number associated with the stream (optional).")]
	[Browsable(true)]
	[PropertyOrder(16)]
	public string CarNumber
	{
		get
		{
			return _carNumber;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_carNumber = value;
			OnPropertyChanged("CarNumber");
		}
	}

	[DisplayName("Language")]
	[Description("The language which is spoken in the stream (optional).")]
	[Browsable(true)]
	[PropertyOrder(17)]
	public Language Language
	{
		get
		{
			return _language;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_language = value;
			OnPropertyChanged("Language");
		}
	}

	/// <summary>
	/// A new instance gets a fresh id. DataContractSerializer does not run this constructor when
	/// reading, so a deserialized stream keeps the id from the data.
	/// </summary>
	public VideoStream()
	{
		_videoStreamId = Guid.NewGuid();
	}

	/// <summary>
	/// The object initializer runs after the constructor, so the freshly generated Guid is replaced
	/// by this instance's id. Fields are assigned directly, which skips the IsReadOnly check in the
	/// setters.
	/// </summary>
	public override object Clone()
	{
		return new VideoStream
		{
			_videoStreamId = _videoStreamId,
			_videoStreamName = _videoStreamName,
			_videoStreamUri = _videoStreamUri,
			_autoRecord = _autoRecord,
			_keepLivePlaying = _keepLivePlaying,
			_raceStartTime = _raceStartTime,
			_streamType = _streamType,
			_carNumber = _carNumber,
			_language = _language
		};
	}

	public override string ToString()
	{
		return string.Empty;
	}
}

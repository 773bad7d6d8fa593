/*
 * Describes one recorded sequence of a video stream: the stream and sequence it belongs to, its
 * start and end times, its URL and a list of AudioLevel values. Each setter throws while the
 * inherited IsReadOnly is true, and otherwise stores the value and raises a change notification by
 * property name. The DataMember fields form the serialized shape.
 */
using System;
using System.Runtime.Serialization;
using Atom.Core;
using Atom.Media;
using Atom.Mvp;

namespace LorroRix.ObjectData;

[DataContract]
public class VideoStreamSequence : ReadOnlyViewModelBase
{
	[DataMember(Order = 1)]
	private Guid _videoStreamId;

	[DataMember(Order = 2)]
	private Guid _sequenceId;

	[DataMember(Order = 3)]
	private DateTime _startTime;

	[DataMember(Order = 4)]
	private DateTime _endTime;

	[DataMember(Order = 5)]
	private string _url;

	/// <summary>
	/// Nothing in this class initializes the list, so it stays null until it is set or deserialized
	/// with a value.
	/// </summary>
	[DataMember(Order = 6)]
	private ListCloneable<AudioLevel> _audioLevels;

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

	public Guid SequenceId
	{
		get
		{
			return _sequenceId;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_sequenceId = value;
			OnPropertyChanged("SequenceId");
		}
	}

	public DateTime StartTime
	{
		get
		{
			return _startTime;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_startTime = value;
			OnPropertyChanged("StartTime");
		}
	}

	public DateTime EndTime
	{
		get
		{
			return _endTime;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_endTime = value;
			OnPropertyChanged("EndTime");
		}
	}

	public string Url
	{
		get
		{
			return _url;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_url = value;
			OnPropertyChanged("Url");
		}
	}

	/// <summary>
	/// A sequence still being recorded has no end yet: the server sends it with EndTime
	/// DateTime.MaxValue.
	/// </summary>
	[IgnoreDataMember]
	public bool IsInfiniteDuration => _endTime == DateTime.MaxValue;

	public ListCloneable<AudioLevel> AudioLevels
	{
		get
		{
			return _audioLevels;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_audioLevels = value;
			OnPropertyChanged("AudioLevels");
		}
	}

	/// <summary>
	/// Copies all six fields. The AudioLevels list goes through its own Clone so the copy gets a
	/// separate list, and a null list stays null. IsInfiniteDuration needs no copying because it is
	/// computed from the end time.
	/// </summary>
	public override object Clone()
	{
		return new VideoStreamSequence
		{
			_videoStreamId = _videoStreamId,
			_sequenceId = _sequenceId,
			_startTime = _startTime,
			_endTime = _endTime,
			_url = _url,
			_audioLevels = (ListCloneable<AudioLevel>)_audioLevels?.Clone()
		};
	}
}

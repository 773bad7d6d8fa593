/*
 * Carries a status snapshot for one stream, keyed by StreamId. It holds the stream status, a log
 * text, sequence and file counts, the audio analysis status, and second counters for detection and
 * transcription. The eight fields carry DataMember orders 1 to 8 and are what gets serialized.
 * Setters reject writes while IsReadOnly is true, and otherwise store the value and raise a change
 * notification with the property name.
 */
using System;
using System.Runtime.Serialization;
using Atom.Mvp;
using LorroRix.StaticData;

namespace LorroRix.ObjectData;

[DataContract]
public class VideoStreamStatusInfo : ReadOnlyViewModelBase
{
	[DataMember(Order = 1)]
	private Guid _streamId;

	[DataMember(Order = 2)]
	private VideoStreamStatus _status;

	[DataMember(Order = 3)]
	private string _logs;

	[DataMember(Order = 4)]
	private int _nbSequences;

	[DataMember(Order = 5)]
	private int _nbFiles;

	[DataMember(Order = 6)]
	private AudioAnalysisStatus _audioAnalysisStatus;

	/// <summary>
	/// Both second counters are plain ints with no range check. Nothing here ties them to each
	/// other or to the sequence count.
	/// </summary>
	[DataMember(Order = 7)]
	private int _detectedSeconds;

	[DataMember(Order = 8)]
	private int _transcribedSeconds;

	public Guid StreamId
	{
		get
		{
			return _streamId;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_streamId = value;
			OnPropertyChanged("StreamId");
		}
	}

	public VideoStreamStatus Status
	{
		get
		{
			return _status;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_status = value;
			OnPropertyChanged("Status");
		}
	}

	public string Logs
	{
		get
		{
			return _logs;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_logs = value;
			OnPropertyChanged("Logs");
		}
	}

	public int NbSequences
	{
		get
		{
			return _nbSequences;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_nbSequences = value;
			OnPropertyChanged("NbSequences");
		}
	}

	public int NbFiles
	{
		get
		{
			return _nbFiles;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_nbFiles = value;
			OnPropertyChanged("NbFiles");
		}
	}

	public AudioAnalysisStatus AudioAnalysisStatus
	{
		get
		{
			return _audioAnalysisStatus;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_audioAnalysisStatus = value;
			OnPropertyChanged("AudioAnalysisStatus");
		}
	}

	public int DetectedSeconds
	{
		get
		{
			return _detectedSeconds;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_detectedSeconds = value;
			OnPropertyChanged("DetectedSeconds");
		}
	}

	public int TranscribedSeconds
	{
		get
		{
			return _transcribedSeconds;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_transcribedSeconds = value;
			OnPropertyChanged("TranscribedSeconds");
		}
	}

	/// <summary>
	/// Makes a field-by-field copy. string.Clone returns the same log string, so both objects share
	/// it, which is harmless because strings are immutable, and a null log stays null. Every other
	/// field is a value type or enum copied by value.
	/// </summary>
	public override object Clone()
	{
		return new VideoStreamStatusInfo
		{
			_streamId = _streamId,
			_status = _status,
			_logs = (string)_logs?.Clone(),
			_nbSequences = _nbSequences,
			_nbFiles = _nbFiles,
			_audioAnalysisStatus = _audioAnalysisStatus,
			_detectedSeconds = _detectedSeconds,
			_transcribedSeconds = _transcribedSeconds
		};
	}
}

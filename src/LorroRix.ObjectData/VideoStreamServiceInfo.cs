/*
 * Reports the state of the video stream service: whether it is available, how many recordings
 * exist, a drive name with its free space, a progress value and a VideoStreamStatus. Each setter
 * throws while the inherited IsReadOnly is true, and otherwise stores the value and notifies by
 * property name. Clone builds a field-by-field copy.
 */
using System.Runtime.Serialization;
using Atom.Mvp;
using LorroRix.StaticData;

namespace LorroRix.ObjectData;

[DataContract]
public class VideoStreamServiceInfo : ReadOnlyViewModelBase
{
	[DataMember(Order = 1)]
	private bool _isAvailable;

	[DataMember(Order = 2)]
	private int _recordingCount;

	[DataMember(Order = 3)]
	private string _driveName;

	[DataMember(Order = 4)]
	private double _freeSpace;

	[DataMember(Order = 5)]
	private double _progress;

	[DataMember(Order = 6)]
	private VideoStreamStatus _status;

	public bool IsAvailable
	{
		get
		{
			return _isAvailable;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_isAvailable = value;
			OnPropertyChanged("IsAvailable");
		}
	}

	public int RecordingCount
	{
		get
		{
			return _recordingCount;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_recordingCount = value;
			OnPropertyChanged("RecordingCount");
		}
	}

	public string DriveName
	{
		get
		{
			return _driveName;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_driveName = value;
			OnPropertyChanged("DriveName");
		}
	}

	public double FreeSpace
	{
		get
		{
			return _freeSpace;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_freeSpace = value;
			OnPropertyChanged("FreeSpace");
		}
	}

	public double Progress
	{
		get
		{
			return _progress;
		}
		set
		{
			if (base.IsReadOnly)
			{
				throw GetNoEditableException();
			}
			_progress = value;
			OnPropertyChanged("Progress");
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

	/// <summary>
	/// string.Clone returns the same instance, so the copy shares the drive name string, which is
	/// harmless because strings are immutable. The null-conditional keeps a null name null. The
	/// other fields are value types copied by value.
	/// </summary>
	public override object Clone()
	{
		return new VideoStreamServiceInfo
		{
			_isAvailable = _isAvailable,
			_recordingCount = _recordingCount,
			_driveName = (string)_driveName?.Clone(),
			_freeSpace = _freeSpace,
			_progress = _progress,
			_status = _status
		};
	}
}

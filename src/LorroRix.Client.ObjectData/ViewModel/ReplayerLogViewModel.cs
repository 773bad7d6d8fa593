/*
 * Backs a replay panel that picks a log file and its stream type and tracks the replay as started,
 * paused or stopped. Each of the three state setters writes the other two fields directly and then
 * raises all three notifications, so no setter re-enters another. IsReplayWithTimingServer
 * switches the panel to server mode, which renames the buttons and path labels and filters the
 * stream list. The label and visibility properties are computed on read and refreshed through the
 * notifications raised by the FileType and mode setters.
 */
using Atom.Core;
using Atom.Mvp.Wpf;
using LorroRix.StaticData;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.Client.ObjectData.ViewModel
{
  public class ReplayerLogViewModel: ViewModelBase
  {
    private string _filePath;
    private string _entryFilePath;
    private EDataStream _fileType;
    private bool _isStarted;
    private bool _isPaused;
    private bool _isStoped;
    private bool _convertPassingToCurrentTimeOfTheDay;
    private bool _isReplayWithTimingServer;
    private IEnumerable<PairStringKey<EDataStream>> _dataStreamTypes;

    public string FilePath
    {
      get { return _filePath; }
      set
      {
        if (_filePath != value)
        {
          _filePath = value;
          OnPropertyChanged(nameof(FilePath));
        }
      }
    }
    public string EntryFilePath
    {
      get { return _entryFilePath; }
      set
      {
        if (_entryFilePath != value)
        {
          _entryFilePath = value;
          OnPropertyChanged(nameof(EntryFilePath));
        }
      }
    }
    public bool IsEntryFilePathVisible
    {
      // The entry file path is shown only for the SwissTiming stream type.
      get { return _fileType == EDataStream.SwissTiming; }
    }
    public EDataStream FileType
    {
      get { return _fileType; }
      set
      {
        if (_fileType != value)
        {
          _fileType = value;
          OnPropertyChanged(nameof(FileType));
          OnPropertyChanged(nameof(IsEntryFilePathVisible));
          OnPropertyChanged(nameof(LabelEntryFilePath));
          OnPropertyChanged(nameof(LabelLogFilePath));
        }
      }
    }
    public bool ConvertPassingToCurrentTimeOfTheDay
    {
      get { return _convertPassingToCurrentTimeOfTheDay; }
      set
      {
        if (_convertPassingToCurrentTimeOfTheDay != value)
        {
          _convertPassingToCurrentTimeOfTheDay = value;
          OnPropertyChanged(nameof(ConvertPassingToCurrentTimeOfTheDay));
        }
      }
    }
    public bool IsReplayWithTimingServer
    {
      get { return _isReplayWithTimingServer; }
      set
      {
        if (_isReplayWithTimingServer != value)
        {
          _isReplayWithTimingServer = value;
          OnPropertyChanged(nameof(IsReplayWithTimingServer));
          OnPropertyChanged(nameof(StartButtonLabel));
          OnPropertyChanged(nameof(StopButtonLabel));
          OnPropertyChanged(nameof(LabelEntryFilePath));
          OnPropertyChanged(nameof(LabelLogFilePath));
          OnPropertyChanged(nameof(DataStreamTypes));
        }
      }
    }
    public bool IsStarted
    {
      get { return _isStarted; }
      set
      {
        if (_isStarted != value)
        {
          _isStarted = value;
          // Clearing IsStarted sets both IsPaused and IsStoped to true; setting it clears both.
          _isPaused = !value;
          _isStoped = !value;
          OnPropertyChanged(nameof(IsStarted));
          OnPropertyChanged(nameof(IsStoped));
          OnPropertyChanged(nameof(IsPaused));
        }
      }
    }
    public bool IsPaused
    {
      get { return _isPaused; }
      set
      {
        if (_isPaused != value)
        {
          _isPaused = value;
          // In timing-server mode, pausing leaves IsStarted untouched, so the replay can be both
          // started and paused. IsStoped always becomes the inverse of IsPaused here.
          if (!_isReplayWithTimingServer)
          {
            _isStarted = !value;
          }
          _isStoped = !value;
          OnPropertyChanged(nameof(IsStarted));
          OnPropertyChanged(nameof(IsStoped));
          OnPropertyChanged(nameof(IsPaused));
        }
      }
    }
    public bool IsStoped
    {
      get { return _isStoped; }
      set
      {
        if (_isStoped != value)
        {
          _isStoped = value;
          // Stopping clears both other flags; un-stopping sets both IsPaused and IsStarted to
          // true.
          _isPaused = !value;
          _isStarted = !value;
          OnPropertyChanged(nameof(IsStarted));
          OnPropertyChanged(nameof(IsStoped));
          OnPropertyChanged(nameof(IsPaused));
        }
      }
    }
    public IEnumerable<PairStringKey<EDataStream>> DataStreamTypes
    {
      get
      {
        // The filter runs on each read, so the view picks up a mode change only through the
        // DataStreamTypes notification raised by the IsReplayWithTimingServer setter.
        if (_isReplayWithTimingServer)
        {
          // The LorroRixProtocol stream is excluded in timing-server mode. A new array is built on
          // every read, and the result is null if no list was set.
          return _dataStreamTypes?.Where(x => x.Key != EDataStream.Tsl_Timing)?.ToArray();
        }
        else
        {
          return _dataStreamTypes;
        }
      }
      set
      {
        // Unlike the other setters in this class, this one notifies even when the same list is
        // assigned again.
        _dataStreamTypes = value;
        OnPropertyChanged(nameof(DataStreamTypes));
      }
    }
    public string StartButtonLabel
    {
      get
      {
        if (!_isReplayWithTimingServer)
        {
          return "Start";
        }
        else
        {
          return "Start Server";
        }
      }
    }
    public string StopButtonLabel
    {
      get
      {
        if (!_isReplayWithTimingServer)
        {
          return "Stop";
        }
        else
        {
          return "Stop Server";
        }
      }
    }
    public string LabelLogFilePath
    {
      get
      {
        // SwissTiming in server mode names a folder of replay files, SwissTiming alone names a
        // single file, and every other stream type names a log file.
        if (_isReplayWithTimingServer && _fileType == EDataStream.SwissTiming)
        {
          return "Replay files folder";
        }
        else if(_fileType == EDataStream.SwissTiming)
        {
          return "FullVersion file path";
        }
        else
        {
          return "Log file path";
        }
      }
    }
    public string LabelEntryFilePath
    {
      get
      {
        // The second path box is relabelled as an FTP destination only for SwissTiming in server
        // mode.
        if (_isReplayWithTimingServer && _fileType == EDataStream.SwissTiming)
        {
          return "Ftp destination folder";
        }
        else
        {
          return "Enrty file path";
        }
      }
    }

  }
}

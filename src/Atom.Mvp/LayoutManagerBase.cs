/*
 * Manages a set of dock layouts stored as one XML file each in a layout folder, plus a separate
 * global dictionary of per-view persistence data. Two in-memory maps are kept: one for the live
 * layouts and one for the copies last read from or written to disk, so a save writes a file only
 * when the serialized data differs. The dock control drives the class through events such as add,
 * select, remove, rename, duplicate, reorder, hide and recolor. Switching layouts saves the
 * outgoing layout, closes all views and restores the incoming layout's XML content. Writes are
 * blocked while the layouts are read-only or a restore has failed.
 */
namespace Atom.Mvp;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Atom.Core;
using Atom.Core.Data;
using Atom.Core.EventArguments;
using Atom.Core.Persistence;
using Atom.Mvp.Factory;

using NLog;
using Convert = System.Convert;
using DateTime = System.DateTime;
using DateTimeStyles = System.Globalization.DateTimeStyles;
using Debug = System.Diagnostics.Debug;
using DirectoryInfo = System.IO.DirectoryInfo;
using Encoding = System.Text.Encoding;
using Exception = System.Exception;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using IDisposable = System.IDisposable;
using InvalidOperationException = System.InvalidOperationException;
using List = System.Collections.Generic.List<string>;
using MemoryStream = System.IO.MemoryStream;
using NullReferenceException = System.NullReferenceException;
using Path = System.IO.Path;
using StreamReader = System.IO.StreamReader;
using StreamWriter = System.IO.StreamWriter;
using Stream = System.IO.Stream;
using StringBuilder = System.Text.StringBuilder;
using StringComparison = System.StringComparison;
using Strings = Properties.Strings;

#pragma warning disable MA0051 // Method is too long

public abstract class LayoutManagerBase
{
  public const string GlobalPersistenceDataFileName = "GlobalPersistenceData";

  private const string ActiveLayoutOptionKey = "ActiveLayoutOption";

  /// <summary>
  /// Starts as a null logger and is replaced in the constructor by the class logger.
  /// </summary>
  private readonly Logger              _logger           = LogManager.CreateNullLogger();
  private          string              _layoutFolderPath = string.Empty;
  private          Guid                _activeLayoutId;
  private          bool                _isLayoutReadOnly;
  /// <summary>
  /// While false, RemovePersistenceData does nothing; LoadLayout clears it while views are being
  /// closed during a switch.
  /// </summary>
  private          bool                _isModificationAllowed                           = true;
  private readonly IViewFactory        _viewManager;
  /// <summary>
  /// Live layouts keyed by Id; entries are edited in place by rename, hide and color handlers
  /// before being saved.
  /// </summary>
  private readonly Dictionary<Guid, LayoutData> _listLayout;
  /// <summary>
  /// Copies of what is on disk, compared with the live data in SaveLayoutData to decide whether a
  /// file must be rewritten.
  /// </summary>
  private          Dictionary<Guid, LayoutData> _listLayoutOnDisk;
  /// <summary>
  /// View name to persistence data read from and written to GlobalPersistenceFilePath; used as a
  /// fallback by GetPersistenceData.
  /// </summary>
  private          SerializableDictionary<string, AtomPersistenceData> _globalPersistenceData;
  private          ILayoutControl?              _dockManager;
  private          bool                         _isClosingAllViews;
  /// <summary>
  /// Set when restoring a layout's XML fails; while true IsLayoutWritable is false, so nothing is
  /// written until a later load succeeds.
  /// </summary>
  private          bool                         _isLayoutLoadIncomplete;
  /// <summary>
  /// Set by LoadAllLayout when the active layout changed on disk but was not reloaded;
  /// SaveLayoutData then keeps the disk copy of a shared active layout instead of the current dock
  /// state.
  /// </summary>
  private          bool                         _needToRestoreActiveLayout;
  private          Action<LayoutAction>?        _sendLayoutInformation;

  protected LayoutManagerBase(IViewFactory viewManager)
  {
    // Registers the code-page encoding provider so non-Unicode code pages can be obtained at
    // runtime.
    Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    _viewManager         = viewManager;
    _listLayout          = new Dictionary<Guid, LayoutData>();
    _listLayoutOnDisk    = new Dictionary<Guid, LayoutData>();
    _globalPersistenceData = new SerializableDictionary<string, AtomPersistenceData>();
    _logger              = LogManager.GetCurrentClassLogger();
  }

  public virtual ILayoutControl? DockManager
  {
    get => _dockManager;
    set
    {
      // Assigning null leaves the current control in place; each non-null assignment attaches the
      // nine handlers below to the new control.
      if (value != null)
      {
        _dockManager                        = value;
        _dockManager.ControlLoaded          += OnControlLoaded;
        _dockManager.OnLayoutAdded          += OnLayoutAdded;
        _dockManager.OnLayoutSelected       += OnLayoutSelected;
        _dockManager.OnLayoutRemoved        += OnLayoutRemoved;
        _dockManager.OnLayoutRenamed        += OnLayoutRenamed;
        _dockManager.OnDuplicateLayoutAsked += OnDuplicateLayout;
        _dockManager.OnLayoutReorganized    += OnLayoutReorganized;
        _dockManager.OnLayoutHidden         += OnLayoutHidden;
        _dockManager.OnColorChanged         += OnColorChanged;
      }
    }
  }

  public bool IsLayoutReadOnly
  {
    get => _isLayoutReadOnly;
    set => _isLayoutReadOnly = value;
  }

  public string LayoutFolderPath
  {
    // An empty path falls back to the application data folder for layout sets, so an unset folder
    // still resolves to a usable location.
    get => string.IsNullOrEmpty(_layoutFolderPath) ? PathTools.GetApplicationDataPath(AtomOne.Constants.Strings.LayoutSetsDirectary) : _layoutFolderPath;
    set => _layoutFolderPath = value;
  }

  public string GlobalPersistenceFilePath => PathTools.GetApplicationDataPath(Path.Combine(LayoutFolderPath, Strings.PersistenceDataFolder));

  public Dictionary<Guid, string> ListLayoutDisplayName
  {
    get
    {
      // Builds a new dictionary on each call, so callers can change it without touching the live
      // layouts.
      var result = new Dictionary<Guid, string>();
      foreach (LayoutData layoutData in _listLayout.Values)
        result.Add(layoutData.Id, layoutData.DisplayName);

      return result;
    }
  }

  public Action<LayoutAction>? SendLayoutInformation
  {
    get => _sendLayoutInformation;
    set => _sendLayoutInformation = value;
  }

  public bool IsClosingAllViews => _isClosingAllViews;

  public bool IsLayoutLoadIncomplete
  {
    get => _isLayoutLoadIncomplete;
    set => _isLayoutLoadIncomplete = value;
  }

  /// <summary>
  /// Both the user read-only flag and a failed restore block writing layout files.
  /// </summary>
  public bool IsLayoutWritable => !_isLayoutReadOnly && !_isLayoutLoadIncomplete;

  public Guid ActiveLayoutId => _activeLayoutId;

  protected LayoutData? ActiveLayoutData
  {
    get
    {
      // Returns the live entry, not a clone, so changes made through it affect the stored layout;
      // Guid.Empty or an unknown Id gives null.
      if (_listLayout != null && _listLayout.ContainsKey(_activeLayoutId))
        return _listLayout[_activeLayoutId];

      return null;
    }
  }

  protected Logger Logger => _logger;

  protected IViewFactory ViewManager => _viewManager;

  protected Dictionary<Guid, LayoutData> ListLayout => _listLayout;

  protected Dictionary<Guid, LayoutData> ListLayoutOnDisk => _listLayoutOnDisk;

  // Gets the option data stored in the active layout.
  private AtomPersistenceData? GetActiveLayoutOptionData()
  {
    // Reads the entry stored under ActiveLayoutOptionKey in the active layout's values; LoadLayout
    // passes it to LoadActiveLayoutOption.
    var layoutData = ActiveLayoutData;
    if (layoutData != null && layoutData.ListValue.ContainsKey(ActiveLayoutOptionKey))
      return layoutData.ListValue[ActiveLayoutOptionKey];

    return null;
  }

  // Gets a value indicating whether a specific layout is active.
  public bool IsActiveLayout(Guid layoutId) => _activeLayoutId == layoutId && layoutId != Guid.Empty;

  // Loads the layout.
  public virtual void LoadLayout(Guid layoutId)
  {
    // Does nothing when asked for the layout that is already active, when there is no dock
    // control, or when the Id is unknown; any exception is logged and the wait cursor is always
    // reset.
    try
    {
      Mouse.OverrideCursor = Cursors.Wait;
      if (layoutId != ActiveLayoutId && DockManager != null && _listLayout.ContainsKey(layoutId))
      {
        ViewManager.BeginSwitchingLayout();

        // Optimizate for good speed.
        DockManager.SuspendDrawing();
        // The outgoing layout must be saved before _activeLayoutId changes, because SaveLayoutData
        // captures the dock state only for the layout that is currently active.
        DockManager.SuspendLayout();

        // We save the old data before to change to the new layout
        SaveLayoutData(ActiveLayoutId);

        _activeLayoutId         = layoutId;
        // Views closing here must not remove their entries from the layout data, so modifications
        // are disabled and IsClosingAllViews reports true until CloseAllViews returns.
        _isModificationAllowed  = false;
        _isClosingAllViews      = true;
        CloseAllViews();

        _isModificationAllowed = true;
        _isClosingAllViews     = false;

        // Only Content is read from this clone; the stored entry is left unchanged by the restore.
        var layoutData = (LayoutData)_listLayout[_activeLayoutId].Clone();

        LoadActiveLayoutOption(GetActiveLayoutOptionData());
        // Cleared before the restore so that a failure below marks only this load as incomplete;
        // an empty Content leaves the dock with no restored views.
        _isLayoutLoadIncomplete = false;
        if (!string.IsNullOrEmpty(layoutData.Content)) // If layout is not empty
        {
          try
          {
            // The content string is encoded back to bytes and handed to the subclass as a stream.
            Stream ms = new MemoryStream(StringTools.DefaultWindowsEncoding.GetBytes(layoutData.Content));
            RestoreLayoutFromXml(ms);

            ms.Close();
          }
          catch (Exception ex)
          {
            Logger.Warn(Strings.ClearTheLayoutErrorLog, ex.Message);
            _isLayoutLoadIncomplete = true;
          }
        }

        // After setting all the params, switch to the new layout.
        DockManager.SelectLayout(_activeLayoutId);

        // Optimizate for good speed.
        DockManager.ResumeDrawing();
        DockManager.ResumeLayout();
        DockManager.Refresh();

        ViewManager.EndSwitchingLayout();
        _sendLayoutInformation?.Invoke(LayoutAction.LayoutLoaded);
      }
    }
    catch (Exception e)
    {
      Logger.Error(e);
    }
    finally
    {
      Mouse.OverrideCursor = null;
    }
  }

  // Duplicates a layout
  public void DuplicateLayout(Guid layoutIdToDuplicate)
  {
    // A new layout gets a fresh Id and a unique name, and its values, content and colors are
    // copied from the source layout.
    var newLayoutData = CreateNewLayoutData();
    if (newLayoutData == null)
      return;

    // Guid.Empty means the active layout. The active layout is saved first so that its current
    // dock state is what gets copied.
    if (layoutIdToDuplicate == Guid.Empty || ActiveLayoutId == layoutIdToDuplicate)
    {
      // Save data of active layout
      SaveLayoutData(ActiveLayoutId);

      // Duplicate active layout
      layoutIdToDuplicate = new Guid(ActiveLayoutId.ToByteArray());
    }

    if (_listLayout.ContainsKey(layoutIdToDuplicate))
    {
      var layoutDataDup = _listLayout[layoutIdToDuplicate];
      newLayoutData.ListValue.Clear();
      // Each value is cloned so the copy and the source never share persistence data objects; null
      // values are kept as null.
      foreach (var kvp in (Dictionary<string, AtomPersistenceData>)layoutDataDup.ListValue)
      {
        if (kvp.Value != null)
          newLayoutData.ListValue.Add(kvp.Key, (AtomPersistenceData)kvp.Value.Clone());
        else
          newLayoutData.ListValue.Add(kvp.Key, null);
      }

      newLayoutData.Content   = (string)layoutDataDup.Content.Clone();
      newLayoutData.BackColor = layoutDataDup.BackColor;
      newLayoutData.ForeColor = layoutDataDup.ForeColor;
      UpdateLayout(newLayoutData);

      // Write file
      if (IsLayoutWritable)
      {
        // The file is named from Name, not DisplayName, in the layout folder.
        using (var writer = new FileXml<LayoutData>(false))
        {
          writer.FilePath = LayoutFolderPath + @"\" + newLayoutData.Name + AtomOne.Constants.Strings.LayoutFileExtension;
          writer.Write(newLayoutData);
        }
      }

      // LoadLayout saves the source layout and switches to the copy; the restore flag is cleared
      // afterwards so the next save captures the live dock state.
      LoadLayout(newLayoutData.Id);
      _needToRestoreActiveLayout = false;
    }
  }

  // Saves and reorders the layout.
  public void SaveAndReorderLayout()
  {
    // Saves the active layout, then rewrites every layout file whether or not it changed, so each
    // file picks up its current DisplayIndex.
    if (!IsLayoutWritable)
      return;

    SaveLayoutData(ActiveLayoutId);

    // A single writer is reused, and its FilePath is reset before each layout is written.
    using var writer = new FileXml<LayoutData>(false);
    
    foreach (var data in _listLayout.Values)
    {
      writer.FilePath = LayoutFolderPath + @"\" + data.Name + AtomOne.Constants.Strings.LayoutFileExtension;
      writer.Write(data);
    }
  }

  // Reorganizes the layout.
  public void ReorganizeLayout(Guid[] listLayout)
  {
    // Each layout's DisplayIndex becomes its position in the array. Unknown Ids still use up a
    // position, so [A, X, B] with X unknown gives A=0 and B=2.
    if (listLayout == null)
      return;

    var i = 0;
    foreach (var layoutId in listLayout)
    {
      if (_listLayout.ContainsKey(layoutId))
        _listLayout[layoutId].DisplayIndex = i;

      i++;
    }

    SaveAndReorderLayout();
  }

  // Loads another layout directory.
  public void LoadAnotherLayoutDirectory(string newLayoutPath)
  {
    // The current set is saved into the old folder before the path changes, because the save uses
    // LayoutFolderPath.
    UnloadCurrentLayout();

    _layoutFolderPath = newLayoutPath;

    LoadAllLayout(true);
  }

  // Unloads the current layout after saving it.
  public virtual void UnloadCurrentLayout()
  {
    // Writes all layouts first, then forgets every layout and the active Id, so the next
    // LoadAllLayout starts from an empty state and loads a layout again.
    SaveAndReorderLayout();

    _listLayout.Clear();
    _listLayoutOnDisk.Clear();
    _activeLayoutId = Guid.Empty;
    _needToRestoreActiveLayout = false;

    DockManager.CloseAll(true);
  }

  // Gets the persistence data from a form name.
  public AtomPersistenceData? GetPersistenceData(string formName)
  {
    // The active layout's entry wins; the global dictionary is used only when the active layout
    // has no entry for the form.
    var layoutData = ActiveLayoutData;

    if (layoutData?.ListValue != null && layoutData.ListValue.ContainsKey(formName))
      return layoutData.ListValue[formName];

    // Case that GlobalPersistenceData was created before startup of Main
    if (_globalPersistenceData.TryGetValue(formName, out AtomPersistenceData value))
      return value;

    return null;
  }

  // Removes the persistence data from a form name.
  public void RemovePersistenceData(string formName)
  {
    // Ignored while LoadLayout is closing views, so views closing during a switch keep their
    // stored data.
    if (_isModificationAllowed)
    {
      var layoutData = ActiveLayoutData;

      if (layoutData?.ListValue != null && layoutData.ListValue.ContainsKey(formName))
        layoutData.ListValue.Remove(formName);
    }
  }

  // Global Options
  public void SaveGlobalPersistenceDataOptions(ViewMode mode, string viewName, AtomPersistenceData? viewPersistenceData)
  {
    try
    {
      // Views in separate forms are never stored globally. A null value is stored only when it
      // overwrites an existing entry for that view.
      if (mode == ViewMode.InSeparatedForm || (!_globalPersistenceData.ContainsKey(viewName) && viewPersistenceData == null))
        return;

      _globalPersistenceData[viewName] = viewPersistenceData;

      // The whole dictionary is rewritten on each call; errors are logged and not rethrown.
      using var writer = new FileXml<SerializableDictionary<string, AtomPersistenceData>>(false);
      writer.FilePath = GlobalPersistenceFilePath;
      writer.Write(_globalPersistenceData);
    }
    catch (Exception ex)
    {
      Logger.Warn(Strings.ClearTheLayoutErrorLog + ex.ToString());
    }
  }

  // Saves the active layout.
  public void SaveActiveLayout() => SaveLayoutData(_activeLayoutId);

  // Closes all views in the form of the dock manager.
  public virtual void CloseAllViews()
  {
    // Passes false, while UnloadCurrentLayout passes true.
    DockManager.CloseAll(false);
  }

  // Gets the layout data for a layout ID.
  public LayoutData? GetLayoutData(Guid layoutId)
  {
    if (_listLayout.ContainsKey(layoutId))
      return _listLayout[layoutId];

    return null;
  }

  // Loads all persistence data from files on disk.
  public Result<(IReadOnlyDictionary<Guid, IReadOnlyDictionary<string, AtomPersistenceData>> persistenceData, string log)> LoadAllPersistenceData(bool includeSharedLayout = true, bool includeHiddenLayout = true)
  {
    // Reads every layout file in the folder without touching the live layouts. A missing folder
    // still gives Ok with an empty result and a message as the log.
    var    result = new Dictionary<Guid, IReadOnlyDictionary<string, AtomPersistenceData>>();
    
    try
    {
      var directory = new DirectoryInfo(LayoutFolderPath);
      if (!directory.Exists)
        return Result.Ok<(IReadOnlyDictionary<Guid, IReadOnlyDictionary<string, AtomPersistenceData>> persistenceData, string log)>((result.AsReadOnly(), Strings.TargetDirectoryNotExist))!;

      var logSb = new StringBuilder();

      foreach (var fileInfo in directory.GetFiles())
      {
        try
        {
          // Files whose name contains the persistence folder name are skipped, so the global
          // persistence data is never read as a layout.
          if (fileInfo.Name.Contains(Strings.PersistenceDataFolder))
            continue;

          LayoutData? layoutData = null;
          using (var reader = new FileXml<LayoutData>(false))
          {
            reader.FilePath = fileInfo.FullName;

            layoutData = reader.Read();
            // && binds tighter than ||, so a file is skipped when it is unreadable, when it is
            // shared and shared layouts are excluded, or when it is hidden and hidden layouts are
            // excluded.
            if (layoutData is null || layoutData.IsShared && !includeSharedLayout || layoutData.IsHidden && !includeHiddenLayout)
              continue;

            var persistenceData = new Dictionary<string, AtomPersistenceData>();
            if (layoutData?.ListValue is not null)
            {
              foreach (KeyValuePair<string, AtomPersistenceData?> kvp in (Dictionary<string, AtomPersistenceData?>)layoutData.ListValue)
              {
                string formName = kvp.Key;
                var persistenceDataNullable = kvp.Value;
                // Null values are dropped and the others are cloned, so callers cannot change the
                // objects stored in the files.
                if (persistenceDataNullable is not null)
                  persistenceData.Add(formName, persistenceDataNullable.Clone() as AtomPersistenceData);
              }
            }

            // A later file with the same Id replaces the earlier result.
            result[layoutData.Id] = persistenceData;
          }
        }
        catch (Exception ex)
        {
          // A single file failing is only logged, and the loop goes on with the next file.
          logSb.AppendLine($"Failed to load {fileInfo.Name}: {ex.Message}");
        }
      }

      return Result.Ok<(IReadOnlyDictionary<Guid, IReadOnlyDictionary<string, AtomPersistenceData>> persistenceData, string log)>((result.AsReadOnly(), logSb.ToString()))!;
    }
    catch (Exception ex)
    {
      return Result.Fail<(IReadOnlyDictionary<Guid, IReadOnlyDictionary<string, AtomPersistenceData>> persistenceData, string log)>($"Failed to load persistence data: {ex.Message}");
    }
  }

  // Updates persistence data in layout files on disk.
  public Result UpdatePersistenceData(Dictionary<Guid, Dictionary<string, AtomPersistenceData>> persistenceDataToUpdate)
  {
    // Unlike LoadAllPersistenceData, the first file that fails stops the update and returns Fail,
    // and later files are not processed.
    try
    {
      var directory = new DirectoryInfo(LayoutFolderPath);
      if (!directory.Exists)
        return Result.Fail(Strings.TargetDirectoryNotExist);

      foreach (var fileInfo in directory.GetFiles())
      {
        try
        {
          if (fileInfo.Name.Contains(Strings.PersistenceDataFolder))
            continue;

          bool dataModified = false;

          LayoutData? layoutData = null;
          using (var xmlFile = new FileXml<LayoutData>(false))
          {
            xmlFile.FilePath = fileInfo.FullName;

            // Read the layout data
            layoutData = xmlFile.Read();
            if (layoutData != null && layoutData.ListValue != null)
            {
              // Check if we have persistence data to update for this layout
              if (persistenceDataToUpdate.ContainsKey(layoutData.Id))
              {
                var formData = persistenceDataToUpdate[layoutData.Id];

                // Update persistence data for each form
                foreach (var kvp in formData)
                {
                  string formName = kvp.Key;
                  var newPersistenceData = kvp.Value;

                  // Check if the form exists in the layout
                  if ((newPersistenceData is not null) && layoutData.ListValue.ContainsKey(formName))
                  {
                    // Update the persistence data
                    layoutData.ListValue[formName] = newPersistenceData.Clone() as AtomPersistenceData;
                    dataModified = true;
                  }
                }

                // Save the modified layout data back to disk
                if (dataModified)
                {
                  // The same FileXml writes back to the path it read from.
                  xmlFile.Write(layoutData);
                }

                // Also update our in-memory copies if they exist
                if (_listLayout.ContainsKey(layoutData.Id))
                {
                  // The in-memory copies are replaced whenever the Id was requested, even if no
                  // form matched.
                  _listLayout[layoutData.Id] = (LayoutData)layoutData.Clone();
                }

                if (_listLayoutOnDisk.ContainsKey(layoutData.Id))
                {
                  _listLayoutOnDisk[layoutData.Id] = (LayoutData)layoutData.Clone();
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          return Result.Fail($"{Strings.FailedLoadFile} {fileInfo.Name}: {ex.Message}");
        }
      }

      return Result.Ok();
    }
    catch (Exception ex)
    {
      return Result.Fail($"{Strings.FailedUpdatePersistenceData}{ex.Message}");
    }
  }

  // Loads all layout.
  public virtual void LoadAllLayout(bool allowRefreshActiveLayout = true)
  {
    // Load sorted
    var preOrderLayoutData = new SortedDictionary<double, LayoutData>();
    // Layouts are collected in a map sorted by DisplayIndex, so the dock receives them in display
    // order.
    var layoutPath         = LayoutFolderPath;
    var directory          = new DirectoryInfo(layoutPath);
    if (!directory.Exists)
    {
      // A missing folder is created, so the first start finds an empty set and CreateNewLayout
      // runs below.
      Directory.CreateDirectory(layoutPath);
      directory = new DirectoryInfo(layoutPath);
    }

    foreach (var fileInfo in directory.GetFiles())
    {
      if (!fileInfo.Name.Contains(Strings.PersistenceDataFolder))
      {
        // Rewrites any old URI prefixes in the file before it is parsed.
        UpdateLayoutFile(fileInfo.FullName);

        LayoutData? layoutData = null;
        using (var reader = new FileXml<LayoutData>(false))
        {
          reader.FilePath = fileInfo.FullName;

          layoutData = reader.Read();
          if (layoutData != null)
          {
            // A file with no Id gets a new one, which is written back only when layouts are
            // writable; otherwise the Id changes on every load.
            if (layoutData.Id == Guid.Empty)
            {
              layoutData.Id = Guid.NewGuid();
              if (IsLayoutWritable)
              {
                reader.Write(layoutData);
              }
            }

            var defaultIndex = Convert.ToDouble(layoutData.DisplayIndex);
            // Equal display indexes are separated by adding 0.01: two files with index 2 sort as 2
            // and 2.01, and a third as 2.02.
            while (preOrderLayoutData.ContainsKey(defaultIndex))
              defaultIndex += 0.01;

            preOrderLayoutData.Add(defaultIndex, layoutData);
          }
        }
      }
    }

    bool isFirst      = true;
    var  idFirstLayout = Guid.Empty;

    _listLayout.Clear();
    var activeLayoutChanged = false;
    int index               = 0;
    foreach (var layoutData in preOrderLayoutData.Values)
    {
      // If two files share an Id, the first one in sort order wins and only it is added to the
      // dock.
      if (!_listLayout.ContainsKey(layoutData.Id))
      {
        _listLayout.Add(layoutData.Id, layoutData);
        DockManager.AddLayout(layoutData.Id, layoutData.Name, layoutData.DisplayName,
          layoutData.IsHidden, layoutData.BackColor, layoutData.ForeColor, index, layoutData.IsShared);
        index++;

        // Remembers the first layout that is not hidden as the default to load.
        if (isFirst && !layoutData.IsHidden)
        {
          isFirst        = false;
          idFirstLayout = layoutData.Id;
        }
      }

      // Updates the disk copy for each layout read, and notes whether the active layout differs
      // from what was known before.
      if (_listLayoutOnDisk.ContainsKey(layoutData.Id))
      {
        if (!layoutData.Equals(_listLayoutOnDisk[layoutData.Id]))
        {
          _listLayoutOnDisk[layoutData.Id] = (LayoutData)layoutData.Clone();
          if (layoutData.Id == _activeLayoutId)
            activeLayoutChanged = true;
        }
      }
      else
      {
        _listLayoutOnDisk.Add(layoutData.Id, (LayoutData)layoutData.Clone());
        if (layoutData.Id == _activeLayoutId)
          activeLayoutChanged = true;
      }
    }

    // Check for removed layouts on disk
    var diskLayouts = _listLayoutOnDisk.Keys.Where(e => !_listLayout.ContainsKey(e)).ToList();
    foreach (var layoutId in diskLayouts)
    {
      DockManager.RemoveLayout(layoutId);
      _listLayoutOnDisk.Remove(layoutId);
    }

    // If every layout is hidden or none exist, a new layout is created and loaded instead.
    if (idFirstLayout != Guid.Empty)
    {
      // Prevent double loading
      if (_activeLayoutId == Guid.Empty || !_listLayout.ContainsKey(_activeLayoutId))
      {
        LoadLayout(idFirstLayout);
      }
      else
      {
        // When the active layout still exists it is not reloaded unless it changed on disk and a
        // refresh is allowed; otherwise the restore flag records that it changed.
        _needToRestoreActiveLayout = activeLayoutChanged;

        if (activeLayoutChanged && allowRefreshActiveLayout)
        {
          Guid idActiveLayout = _activeLayoutId;
          // LoadLayout ignores the Id that is already active, so the active Id is cleared first to
          // force the reload.
          _activeLayoutId     = Guid.Empty;
          LoadLayout(idActiveLayout);
          _needToRestoreActiveLayout = false;
        }
      }
    }
    else
    {
      CreateNewLayout(true);
    }

    MvpMsgManager.Instance.Send(MvpLabelMsg.AllLayoutLoaded, null);
  }

  // Gets all layout names used.
  protected IList<string> GetLayoutNamesUsed()
  {
    // Returns file Names, not display names; GetDisplayName uses this list to pick unique names.
    var result = new List<string>(_listLayout.Count);
    foreach (var layoutData in _listLayout.Values)
      result.Add(layoutData.Name);

    return result;
  }

  // Abstract methods
  protected abstract void RestoreLayoutFromXml(Stream st);
  /// <summary>
  /// Must write the dock state to the stream; SaveLayoutData reads it back from position 0 as the
  /// layout Content.
  /// </summary>
  protected abstract void SaveLayoutToXml(Stream st);
  /// <summary>
  /// When this returns false, SaveLayoutData does nothing.
  /// </summary>
  protected abstract bool CheckDockType();

  // Virtual methods
  protected virtual void SavePersistanceDataOption(LayoutData layoutData)
  {
    // Option for Auxiliary module
  }

  /// <summary>
  /// Called by LoadLayout with the entry stored under ActiveLayoutOptionKey, or null, before the
  /// layout XML is restored.
  /// </summary>
  protected virtual void LoadActiveLayoutOption(AtomPersistenceData? layoutPersistenceData)
  {
    // Option for Auxiliary module
  }

  /// <summary>
  /// Returns null in the base class.
  /// </summary>
  protected virtual AtomPersistenceData? SaveActiveLayoutOption()
  {
    // Option for Auxiliary module
    return null;
  }

  /// <summary>
  /// Only when layouts are writable: reads the whole file and replaces one URI prefix with another.
  /// The file is rewritten only when the result differs ignoring case, and IO failures are logged.
  /// </summary>
  protected void UpdateLayoutFile(string filePath)
  {
    if (IsLayoutWritable)
    {
      if (File.Exists(filePath))
      {
        try
        {
          string? contentFile = null;
          using (var sr = new StreamReader(filePath))
          {
            contentFile = sr.ReadToEnd();
            sr.Close();
          }

          if (contentFile == null)
            return;

          var corrContentFile = contentFile.Replace("procontext://AtomOne", "atomone://atomone");
          if (!corrContentFile.Equals(contentFile, StringComparison.InvariantCultureIgnoreCase))
          {
            using var sw = new StreamWriter(filePath, false);
            sw.Write(corrContentFile);
            sw.Close();
          }
        }
        catch (IOException ex)
        {
          Logger.Warn(Strings.FailedWriteIn + filePath + ": " + ex.Message);
        }
      }
    }
  }

  // Loads the global persistence data options.
  private void LoadGlobalPersistenceDataOptions()
  {
    // Merges the saved dictionary into memory, overwriting existing keys and skipping empty keys
    // and null values; errors are logged and rethrown to the caller.
    try
    {
      using var reader = new FileXml<SerializableDictionary<string, AtomPersistenceData>>(false);
      reader.FilePath = GlobalPersistenceFilePath;

      var result = reader.Read();

      if (result != null)
      {
        foreach (var kp in (Dictionary<string, AtomPersistenceData>)result)
        {
          if (!string.IsNullOrEmpty(kp.Key) && kp.Value is not null)
            _globalPersistenceData[kp.Key] = kp.Value;
        }
      }
    }
    catch (Exception ex)
    {
      Logger.Warn(Strings.ClearTheLayoutErrorLog + ex.ToString());
      throw;
    }
  }

  // Saves the layout data for a layout ID.
  private void SaveLayoutData(Guid layoutId)
  {
    // Returns without doing anything when writing is blocked, there is no dock control, the dock
    // type check fails, or the Id is empty or unknown.
    if (!IsLayoutWritable || DockManager is null || !CheckDockType() || layoutId == Guid.Empty || !_listLayout.ContainsKey(layoutId))
      return;

    var layoutData = (LayoutData)_listLayout[layoutId].Clone();
    string? tempFilePath = null;
    // Layouts other than the active one are saved from their in-memory data, for example after a
    // rename, a hide or a color change.
    if (layoutId == ActiveLayoutId)
    {
      // If need to synhro (not anonymous and sharable instance) and have a copy on disk, retrieve this data
      if (layoutData.IsShared && _needToRestoreActiveLayout)
      {
        // For a shared active layout that changed on disk, the disk copy is used, so the
        // comparison below finds no change and the newer file is kept.
        layoutData = _listLayoutOnDisk[layoutId];
        _needToRestoreActiveLayout = false;
      }
      else
      {
        using (var ms = new MemoryStream())
        {
          SaveLayoutToXml(ms);
          ms.Flush();
          ms.Position = 0;
          using var sr = new StreamReader(ms);
          layoutData.Content = sr.ReadToEnd();
          ms.Close();
          sr.Close();
        }

        // Stored values are cleared before the subclass hook adds options back, so only what the
        // hook adds is saved with the layout.
        layoutData.ListValue.Clear();
        SavePersistanceDataOption(layoutData);

        // Normalize the data through serialization before comparing it with the copy on disk
        tempFilePath = Path.GetTempFileName();
        using (var tempFile = new FileXml<LayoutData>(false))
        {
          tempFile.FilePath = tempFilePath;
          tempFile.Write(layoutData);
          layoutData = tempFile.Read();
        }
      }
    }

    // A layout never seen on disk is compared against a blank entry, so its first save goes
    // through the write below.
    if (!_listLayoutOnDisk.ContainsKey(layoutId))
      _listLayoutOnDisk.Add(layoutId, new LayoutData());

    var dataDisk = _listLayoutOnDisk[layoutId];
    if (!layoutData.Equals(dataDisk))
    {
      // Write file only if there is a modification
      using (var writer = new FileXml<LayoutData>(false))
      {
        writer.FilePath = LayoutFolderPath + @"\" + layoutData.Name + AtomOne.Constants.Strings.LayoutFileExtension;
        writer.Write(layoutData);
      }

      // Both maps receive separate clones of what was written, so later edits to the live entry
      // are not seen as already saved.
      _listLayoutOnDisk[layoutId] = (LayoutData)layoutData.Clone();
      _listLayout[layoutId] = (LayoutData)layoutData.Clone();

      if (_sendLayoutInformation != null)
        _sendLayoutInformation(LayoutAction.LayoutSaved);
    }

    // The temporary file exists only when the active layout was serialized.
    if (!string.IsNullOrEmpty(tempFilePath) && File.Exists(tempFilePath))
    {
      try
      {
        File.Delete(tempFilePath);
      }
      catch
      {
        // Removing the temporary file is best effort
      }
    }
  }

  // Gets the display name from the name.
  private string GetDisplayName(string name)
  {
    // A name that is empty or already used becomes the prefix plus a counter starting at 0: with
    // prefix0 and prefix1 taken, the result is prefix2.
    var result        = name;
    var layoutNameUsed = GetLayoutNamesUsed();
    if (string.IsNullOrEmpty(result) || layoutNameUsed.Contains(result))
    {
      var number = 0;
      result       = Strings.LayoutSetInGroups + number;
      while (layoutNameUsed.Contains(result))
      {
        number++;
        result = Strings.LayoutSetInGroups + number;
      }
    }

    return result;
  }

  // Creates a new LayoutData.
  private LayoutData? CreateNewLayoutData()
  {
    // DisplayIndex is the current count, so the new layout sorts after the existing ones when
    // files are reloaded.
    var id = Guid.NewGuid();
    var name = GetDisplayName(AtomOne.Constants.Strings.LayoutSetInGroups);

    var newData = new LayoutData(id, name)
    {
      DisplayName = name,
      DisplayIndex = _listLayout.Count,
    };

    return newData;
  }

  // Updates the layout with new layout data.
  private void UpdateLayout(LayoutData layoutData)
  {
    // Add throws if the Id is already present; -1 is passed to the dock as the index here, while
    // LoadAllLayout passes explicit positions.
    _listLayout.Add(layoutData.Id, layoutData);
    DockManager.AddLayout(layoutData.Id, layoutData.Name, layoutData.DisplayName,
      layoutData.IsHidden, layoutData.BackColor, layoutData.ForeColor, -1, layoutData.IsShared);
  }

  // Creates a new layout.
  // Useful method to create the first layout.
  private void CreateNewLayout(bool load)
  {
    // With load false, as after deleting the last layout, the new layout is registered but not
    // made active.
    var layoutData = CreateNewLayoutData();
    UpdateLayout(layoutData);
    if (load && layoutData != null)
    {
      LoadLayout(layoutData.Id);
      _needToRestoreActiveLayout = false;
    }
  }

  // Events managing control
  private void OnControlLoaded(object? sender, EventArgs e)
  {
    // Resets and reloads all layouts from the folder, then merges the global persistence data; an
    // error in that merge is rethrown to the event source.
    UnloadCurrentLayout();
    LoadAllLayout(true);
    LoadGlobalPersistenceDataOptions();
  }

  /// <summary>
  /// The new layout is loaded right away, which first saves the layout that was active.
  /// </summary>
  private void OnLayoutAdded(object? sender, EventArgs e)
  {
    CreateNewLayout(true);
    if (_sendLayoutInformation != null)
      _sendLayoutInformation(LayoutAction.LayoutCreated);
  }

  private void OnLayoutSelected(object? sender, EventArgsOneParameter<Guid>? e)
  {
    if (e is null)
      return;

    var layoutId = e.Arg;
    // Reselecting the active layout is ignored.
    if (e.Arg != ActiveLayoutId)
    {
      LoadLayout(layoutId);
    }
  }

  /// <summary>
  /// Removal is refused while writing is blocked. The file, chosen by Name, is deleted before the
  /// layout is dropped from both maps and the dock.
  /// </summary>
  private void OnLayoutRemoved(object? sender, EventArgsOneParameter<Guid>? e)
  {
    if (!IsLayoutWritable || e is null)
      return;

    var layoutId = e.Arg;
    if (layoutId != Guid.Empty && _listLayout.ContainsKey(layoutId))
    {
      var fileNameRemoved = LayoutFolderPath + @"\" + _listLayout[layoutId].Name + AtomOne.Constants.Strings.LayoutFileExtension;
      if (File.Exists(fileNameRemoved))
        File.Delete(fileNameRemoved);

      _listLayout.Remove(layoutId);
      _listLayoutOnDisk.Remove(layoutId);
      DockManager.RemoveLayout(layoutId);

      // Create a new default layout and set it by default
      if (_listLayout.Count == 0)
        CreateNewLayout(false);

      if (_sendLayoutInformation != null)
        _sendLayoutInformation(LayoutAction.LayoutDeleted);
    }
  }

  /// <summary>
  /// Only DisplayName changes, so the layout keeps writing to the same file under its Name.
  /// </summary>
  private void OnLayoutRenamed(object? sender, EventArgsTwoParameters<Guid, string>? e)
  {
    if (e is null)
      return;

    var layoutId      = e.FirstArg;
    var newLayoutName = e.SecondArg;
    if (layoutId != Guid.Empty && _listLayout.ContainsKey(layoutId))
    {
      _listLayout[layoutId].DisplayName = newLayoutName;
      DockManager.RenameLayout(layoutId, newLayoutName);
      SaveLayoutData(layoutId);

      if (_sendLayoutInformation != null)
        _sendLayoutInformation(LayoutAction.LayoutRenamed);
    }
  }

  /// <summary>
  /// Guid.Empty in the argument means duplicating the active layout.
  /// </summary>
  private void OnDuplicateLayout(object? sender, EventArgsOneParameter<Guid> e)
  {
    if (e != null)
      DuplicateLayout(e.Arg);
  }

  /// <summary>
  /// A null array is ignored by ReorganizeLayout.
  /// </summary>
  private void OnLayoutReorganized(object? sender, EventArgsOneParameter<Guid[]>? e)
  {
    if (e != null)
      ReorganizeLayout(e.Arg);
  }

  /// <summary>
  /// The flag is set on the live entry and then saved; SaveLayoutData writes the file because the
  /// entry now differs from the disk copy.
  /// </summary>
  private void OnLayoutHidden(object? sender, EventArgsTwoParameters<Guid, bool>? e)
  {
    if (!IsLayoutWritable || e is null)
      return;

    var layoutId = e.FirstArg;
    var hidden   = e.SecondArg;
    if (layoutId != Guid.Empty && _listLayout.ContainsKey(layoutId))
    {
      _listLayout[layoutId].IsHidden = hidden;
      SaveLayoutData(layoutId);

      if (_sendLayoutInformation != null)
        _sendLayoutInformation(hidden ? LayoutAction.LayoutHidden : LayoutAction.LayoutShown);
    }
  }

  /// <summary>
  /// Both colors are set on the live entry and then saved, with the same write gate as the other
  /// handlers.
  /// </summary>
  private void OnColorChanged(object? sender, EventArgsThreeParameters<Guid, Color, Color>? e)
  {
    if (!IsLayoutWritable || e is null)
      return;

    var layoutId = e.FirstArg;
    if (layoutId != Guid.Empty && _listLayout.ContainsKey(layoutId))
    {
      _listLayout[layoutId].BackColor = e.SecondArg;
      _listLayout[layoutId].ForeColor = e.ThirddArg;
      SaveLayoutData(layoutId);

      if (_sendLayoutInformation != null)
        _sendLayoutInformation(LayoutAction.LayoutColorChanged);
    }
  }
}

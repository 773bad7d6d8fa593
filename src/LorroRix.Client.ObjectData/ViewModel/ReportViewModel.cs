/*
 * Describes one saved report: its id, name, last update time and optional content bytes. An id of
 * zero marks a report that has not been stored yet. The local update time is derived from the UTC
 * value on each read, so the UTC setter also notifies it.
 */
using Atom.Mvp;
using Atom.Mvp.Wpf;
using System;

namespace LorroRix.Client.ObjectData.ViewModel
{
  public class ReportViewModel: ViewModelBase
  {
    private long _reportId;
    private string _reportName;
    private DateTime _lastUpdateDateUtc;
    public long ReportId
    {
      get { return _reportId; }
      set
      {
        _reportId = value;
        OnPropertyChanged(nameof(ReportId));
      }
    }
    public string ReportName
    {
      get { return _reportName; }
      set
      {
        _reportName = value;
        OnPropertyChanged(nameof(ReportName));
      }
    }
    public DateTime LastUpdateDateUtc
    {
      get { return _lastUpdateDateUtc; }
      set
      {
        _lastUpdateDateUtc = value;
        OnPropertyChanged(nameof(LastUpdateDateUtc));
        OnPropertyChanged(nameof(LastUpdateDateLocal));
      }
    }
    /// <summary>
    /// Saved layout of the report, null when the entry was listed without its content.
    /// </summary>
    public byte[] ReportContent { get; set; }
    public bool IsNewReport
    {
      get { return _reportId == 0; }
    }
    public DateTime LastUpdateDateLocal
    {
      // ToLocalTime treats a value of unspecified kind as UTC and returns a value of local kind
      // unchanged.
      get { return _lastUpdateDateUtc.ToLocalTime(); }
    }
  }
}

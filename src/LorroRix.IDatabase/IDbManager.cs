/*
 * Contract for the database entry point. InitConnection takes a connection string, and each
 * repository property reaches one group of tables. Close and ReduceSize act on the open database,
 * and each of the three methods returns a bool. UpdateStatus is a settable callback that takes a
 * text, and the manager is also disposable.
 */
using LorroRix.IDatabase.Repositories;

namespace LorroRix.IDatabase;

/// <summary>
/// Opens the timing database and hands out its repositories.
/// </summary>
public interface IDbManager : IDisposable
{
    Action<string> UpdateStatus { get; set; }
    string DatabasePath { get; }
    IEventSessionRepo EventSessionRepo { get; }
    ICarDriverRepo CarDriverRepo { get; }
    ITimeRepo TimeRepo { get; }
    IRaceMessageRepo RaceMsgRepo { get; }
    IRaceItemRepo RaceItemRepo { get; }
    ISpeedAcRepo SpeedAcRepo { get; }
    IDatabaseVersionRepo DbVersionRepo { get; }
    IDataStreamConfigRepo DataStreamConfigRepo { get; }
    ITrackRepo TrackRepo { get; }
    ICustomFieldValueRepo CustomFieldValueRepo { get; }
    ICustomViewRepo CustomViewRepo { get; }
    IGpsRepo GpsRepo { get; }
    IMediaRepo MediaRepo { get; }
    ITextMessageRepo TextMessageRepo { get; }
    IClassRepo ClassRepo { get; }
    IPitBoardRepo PitBoardRepo { get; }
    IReportRepo ReportRepo { get; }
    bool InitConnection(string cxstring);
    bool Close();
    bool ReduceSize();
}

/*
 * Holds a session's type and name and a new-data-stream-session flag; only the flag is read and
 * written under a private lock, while the other two are plain properties.
 */
using LorroRix.StaticData;

namespace LorroRix.ObjectData.Types;

public class AutoSessionObject
{
    private object _syncLock = new();
    private bool _isNewDataStreamSessionDetected;

    public bool IsNewDataStreamSessionDetected
    {
        get
        {
            lock (_syncLock)
                return _isNewDataStreamSessionDetected;
        }
        set
        {
            lock (_syncLock)
                _isNewDataStreamSessionDetected = value;
        }
    }

    public SessionType SessionType { get; set; }
    public string SessionName { get; set; }
}

using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace Atom.Core.Data
{
    /// <summary>
    /// Reads and writes one object in an XML file, with the XmlSerializer or the
    /// DataContractSerializer. A delayed write keeps only the last value given within the delay.
    /// </summary>
    public class FileXml<T> : IDisposable where T : class
    {
        public enum FailureReason
        {
            None,
            NoFilePath,
            FileNotFound,
            ReadError
        }

        private readonly bool _useDataContractSerializer;
        private readonly object _lock = new object();
        private Timer _timer;
        private T _pendingValue;

        public FileXml(bool useDataContractSerializer)
        {
            _useDataContractSerializer = useDataContractSerializer;
        }

        public event EventHandler WriteStarting;

        public event EventHandler WriteCompleted;

        public string FilePath { get; set; }

        /// <summary>
        /// While true, a delayed write that falls due is dropped.
        /// </summary>
        public bool CancelPending { get; set; }

        /// <summary>
        /// Reading lets other writers keep the file open.
        /// </summary>
        public bool AllowSharedRead { get; set; }

        /// <summary>
        /// Writes are ignored.
        /// </summary>
        public bool IsReadOnly { get; set; }

        public FailureReason LastFailureReason { get; private set; }

        public bool IsLastFailure => LastFailureReason != FailureReason.None;

        /// <summary>
        /// The object in the file, or null (the cause is then in LastFailureReason).
        /// </summary>
        public T Read()
        {
            return Read(out _);
        }

        public T Read(out FailureReason failureReason)
        {
            failureReason = FailureReason.None;
            try
            {
                if (string.IsNullOrEmpty(FilePath))
                    failureReason = FailureReason.NoFilePath;
                else if (!File.Exists(FilePath))
                    failureReason = FailureReason.FileNotFound;
                else
                {
                    lock (_lock)
                    {
                        using var stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, AllowSharedRead ? FileShare.ReadWrite : FileShare.Read);
                        using var reader = XmlReader.Create(stream);
                        return _useDataContractSerializer
                            ? (T)new DataContractSerializer(typeof(T)).ReadObject(reader)
                            : (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                    }
                }
            }
            catch (Exception)
            {
                failureReason = FailureReason.ReadError;
            }
            finally
            {
                LastFailureReason = failureReason;
            }
            return null;
        }

        /// <summary>
        /// Writes the object now.
        /// </summary>
        public void Write(T value)
        {
            if (IsReadOnly || string.IsNullOrEmpty(FilePath))
                return;

            WriteStarting?.Invoke(this, EventArgs.Empty);
            lock (_lock)
            {
                string dir = Path.GetDirectoryName(FilePath);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                string tmp = FilePath + ".tmp";
                using (var stream = new FileStream(tmp, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true }))
                {
                    if (_useDataContractSerializer)
                        new DataContractSerializer(typeof(T)).WriteObject(writer, value);
                    else
                        new XmlSerializer(typeof(T)).Serialize(writer, value);
                }
                File.Move(tmp, FilePath, true);
            }
            WriteCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Writes the object after <paramref name="delay"/> ms; a later call within the delay replaces
        /// the value and starts the delay again.
        /// </summary>
        public void Write(T value, int delay)
        {
            lock (_lock)
            {
                _pendingValue = value;
                _timer ??= new Timer(_ => WritePending());
                _timer.Change(Math.Max(0, delay), Timeout.Infinite);
            }
        }

        private void WritePending()
        {
            T value;
            lock (_lock)
            {
                value = _pendingValue;
                _pendingValue = null;
            }
            if (value == null || CancelPending)
                return;
            try
            {
                Write(value);
            }
            catch (Exception ex)
            {
                NLog.LogManager.GetCurrentClassLogger().Warn(ex, "Delayed write of " + FilePath + " failed");
            }
        }

        /// <summary>
        /// Writes a value still waiting for its delay, then releases the timer.
        /// </summary>
        public void Dispose()
        {
            _timer?.Dispose();
            _timer = null;
            WritePending();
        }
    }
}

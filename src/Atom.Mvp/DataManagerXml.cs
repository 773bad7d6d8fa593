using System;
using System.IO;
using Atom.Core.Data;

namespace Atom.Mvp
{
    /// <summary>
    /// Represents an abstract base class for managing data stored in an XML file, providing functionality for reading, writing, and
    /// initializing data with support for delayed writes.
    /// </summary>
    /// <remarks>Use this class as a foundation for implementing data managers that require XML-based
    /// persistence with customizable write delay and support for both synchronous and delayed write operations. The class
    /// exposes properties and methods to control file access, manage write operations, and handle read-only scenarios.</remarks>
    /// <typeparam name="T">The type of data to be managed. Must be a reference type that implements the ICloneable interface and has a
    /// public parameterless constructor.</typeparam>
    public abstract class DataManagerXml<T> : DataManager<T>, IDataManagerXml<T> where T : class, ICloneable, new()
    {
        #region Variables

        /// <summary>
        /// Represents the XML file handler used to read and write the data.
        /// </summary>
        private readonly FileXml<T> _fileXml;

        /// <summary>
        /// Represents the delay in milliseconds before writing data to the storage medium.
        /// The default value is 3000 milliseconds (3 seconds).
        /// </summary>
        private int _writeDelayMs = 3000;

        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// Initializes a new instance of the DataManagerXml class.
        /// </summary>
        protected DataManagerXml()
        {
            // The writer is built unconditionally so every property below can forward to it
            // without null checks; the default uses the non-DataContract serializer.
            _fileXml = new FileXml<T>(false);
            // Both handlers are attached once here and never detached, so the file writer keeps
            // this manager alive as long as it lives.
            _fileXml.WriteCompleted += fileWriteCompleted;
            _fileXml.WriteStarting += fileWriteStarting;
        }

        /// <summary>
        /// Initializes a new instance of the DataManagerXml class.
        /// </summary>
        protected DataManagerXml(bool useDataContractSerializer)
        {
            _fileXml = new FileXml<T>(useDataContractSerializer);
            _fileXml.WriteCompleted += fileWriteCompleted;
            _fileXml.WriteStarting += fileWriteStarting;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the path of the file.
        /// </summary>
        public string FilePath
        {
            get => _fileXml.FilePath;
            set => _fileXml.FilePath = value;
        }

        /// <summary>
        /// Gets or sets the delay in milliseconds before writing data to the file system.
        /// </summary>
        public int WriteDelayMs
        {
            get => _writeDelayMs;
            set => _writeDelayMs = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the pending file operations or tasks should be canceled.
        /// </summary>
        public bool CancelPending
        {
            get => _fileXml.CancelPending;
            set => _fileXml.CancelPending = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether concurrent read operations
        /// are allowed. When enabled, multiple readers can access the resource
        /// simultaneously, which may improve performance but can pose risks
        /// such as reading partially updated or inconsistent data. Ensure that
        /// appropriate synchronization or validation logic is in place if
        /// enabling shared-read access.
        /// </summary>
        public bool AllowSharedRead
        {
            get => _fileXml.AllowSharedRead;
            set => _fileXml.AllowSharedRead = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the file is set to read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get => _fileXml.IsReadOnly;
            set => _fileXml.IsReadOnly = value;
        }

        /// <summary>
        /// Gets the reason for the last read failure.
        /// </summary>
        public FileXml<T>.FailureReason LastFailureReason => _fileXml.LastFailureReason;

        public bool IsLastFailure => _fileXml.IsLastFailure;

        #endregion

        #region Methods

        /// <summary>
        /// Writes the data to the file if the file path is not empty.
        /// </summary>
        /// <remarks>
        /// This method writes the data to the file synchronously.
        /// </remarks>
        public virtual void Write()
        {
            // An empty path makes the call a no-op rather than an error, so writes before FilePath
            // is set are silently dropped.
            if (!string.IsNullOrEmpty(FilePath))
            {
                // Zero delay with useDelay false takes the immediate write path of the file
                // writer.
                writeData(0, false);
            }
        }

        /// <summary>
        /// Writes data to the file with the specified delay.
        /// </summary>
        /// <param name="delay">The delay in milliseconds before writing the data.</param>
        public virtual void Write(int delay)
        {
            if (!string.IsNullOrEmpty(FilePath))
            {
                writeData(delay, true);
            }
        }

        /// <summary>
        /// Writes the data asynchronously by invoking the Write method.
        /// </summary>
        public virtual void WriteAsynchrone()
        {
            if (!string.IsNullOrEmpty(FilePath))
            {
                // Uses the configurable WriteDelayMs (3000 ms unless changed), so repeated calls
                // within that window go through the delayed write path.
                Write(WriteDelayMs);
            }
        }

        /// <summary>
        /// Reads the data from the file and initializes an instance of type T with the read data.
        /// </summary>
        public virtual void Read()
        {
            // The file is read outside the lock so slow disk access does not block readers of
            // Value.
            var data = _fileXml.Read();
            // A null result leaves the current Value untouched; LastFailureReason is where the
            // cause can be checked.
            if (data is not null)
            {
                lock (Lock)
                {
                    Value = data;
                }
            }
        }

        /// <summary>
        /// Reads the data from the file, with an option to automatically create the XML file if it doesn't exist.
        /// </summary>
        /// <param name="autoCreate">A value indicating whether to automatically create the XML file if it doesn't exist.</param>
        public virtual void Read(bool autoCreate)
        {
            if (autoCreate)
            {
                // Creating first means a missing file is written with a default T and then read
                // back, so Value ends as that default instance.
                CreateXmlFile();
            }

            Read();
        }

        public virtual void CreateXmlFile()
        {
            // Holding the lock across the existence check and the write keeps two callers from
            // both creating the file; Lock is a plain monitor, so the nested locks in Value and
            // writeData re-enter on the same thread.
            lock (Lock)
            {
                if (!string.IsNullOrEmpty(FilePath) && !File.Exists(FilePath))
                {
                    var fInfo = new FileInfo(FilePath);
                    // A path with no directory part yields a null Directory, which is skipped.
                    if (fInfo.Directory != null && !fInfo.Directory.Exists)
                    {
                        fInfo.Directory.Create();
                    }

                    Value = new T();
                    // This write is synchronous so the file exists before the following Read.
                    Write();
                }
            }
        }

        /// <summary>
        /// Gets the XML data from the file.
        /// </summary>
        /// <returns>The XML data retrieved from the file.</returns>
        public T GetXmlDataFromFile()
        {
            return _fileXml.Read();
        }

        /// <summary>
        /// Gets the XML data from the file.
        /// </summary>
        /// <param name="failureReason">The reason for failure, if any.</param>
        /// <returns>The XML data, or null if an error occurred.</returns>
        public T GetXmlDataFromFile(out FileXml<T>.FailureReason failureReason)
        {
            return _fileXml.Read(out failureReason);
        }

        /// <summary>
        /// Sets the value for the data manager.
        /// </summary>
        /// <param name="value">The value to set.</param>
        public override void SetValue(T value)
        {
            // The single-argument override always takes the delayed path, so callers through the
            // base type never block on disk.
            SetValue(value, false);
        }

        /// <summary>
        /// Sets the value of the data manager and optionally writes it to persistence.
        /// </summary>
        /// <param name="value">The value to set.</param>
        /// <param name="writeSynchrone">A boolean indicating whether to write the value synchronously.</param>
        public virtual void SetValue(T value, bool writeSynchrone)
        {
            // The base stores a clone, so later changes by the caller to value do not reach the
            // stored data.
            base.SetValue(value);

            if (writeSynchrone)
            {
                Write();
            }
            else
            {
                WriteAsynchrone();
            }
        }

        /// <summary>
        /// Updates memory only; the next Write or delayed write persists it.
        /// </summary>
        public void SetValueWithoutWrite(T value)
        {
            base.SetValue(value);
        }

        /// <summary>
        /// Called when the write operation is completed.
        /// </summary>
        public virtual void OnWriteCompleted()
        {

        }

        /// <summary>
        /// Invoked when the write operation is starting.
        /// </summary>
        public virtual void OnWriteStarting()
        {
        }

        private void writeData(int delay, bool useDelay)
        {
            // Read-only mode drops writes here, before cloning, so no work is queued.
            if (IsReadOnly)
            {
                return;
            }
            T cloned;
            lock (Lock)
            {
                // Cloning under the lock hands the writer a snapshot, so later SetValue calls
                // cannot change data mid-serialization.
                cloned = (T)Value.Clone();
            }

            if (useDelay)
            {
                _fileXml.Write(cloned, delay);
            }
            else
            {
                _fileXml.Write(cloned);
            }
        }

        private void fileWriteCompleted(object s, EventArgs e)
        {
            OnWriteCompleted();
        }

        private void fileWriteStarting(object s, EventArgs e)
        {
            OnWriteStarting();
        }


        #endregion
    }
}

using NLog;
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;
using System.Timers;

namespace Atom.IO.Gps
{
    /// <summary>
    /// Singleton that finds a receiver sending GPGGA sentences on any serial port, keeps the latest
    /// fix and running averages, and rescans when no fix has arrived for GPGGATimeout.
    /// </summary>
    public class GpsLocationManager : IDisposable
    {
        /// <summary>
        /// Indicates the timeout in milli-seconds while reading from the serial port.
        /// </summary>
        const int SerialReadTimeout = 1000;

        /// <summary>
        /// Indicates the timeout in milli-seconds to receive GPGGA sentence.
        /// </summary>
        const int GPGGATimeout = 3000;

        /// <summary>
        /// Indicates the BAUD Rate on the serial port.
        /// </summary>
        const int BaudRate = 4800;

        /// <summary>
        /// Keeps the singleton instance.
        /// </summary>
        static GpsLocationManager _instance;

        /// <summary>
        /// Indicates the logger object.
        /// </summary>
        private readonly Logger _logger;

        /// <summary>
        /// Indicates whether this context has been disposed.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Indicates the average latitude.
        /// </summary>
        private double _averageLatitude;

        /// <summary>
        /// Indicates the average longitude.
        /// </summary>
        private double _averageLongitude;

        /// <summary>
        /// Indicates the sum of latitude which has been retrieved.
        /// </summary>
        private double _sumLatitude;

        /// <summary>
        /// Indicates the sum of longitude which has been retrieved.
        /// </summary>
        private double _sumLongitude;

        /// <summary>
        /// Indicates the serial port for GPS receiver.
        /// </summary>
        SerialPort _serialPort;

        /// <summary>
        /// Indicates the count of retrieved data.
        /// </summary>
        private double _count = 0;

        /// <summary>
        /// Indicates the timer for the serial port.
        /// </summary>
        private System.Timers.Timer _timerSerialPort = null;

        /// <summary>
        /// Indicates the interval of the timer in milli-seconds.
        /// </summary>
        readonly long _timerInterval = 5000;

        /// <summary>
        /// Indicates whether the GPS data is found.
        /// </summary>
        private bool _isGpsDataFound = false;

        /// <summary>
        /// Indicates whether the GPS receiver is started.
        /// </summary>
        private bool _isGpsReceiverStarted = false;

        /// <summary>
        /// Indicates the last received time of actual GPS data.
        /// </summary>
        private DateTime _lastReceivedTime = DateTime.MinValue;

        /// <summary>
        /// Keeps the buffer of receiving data.
        /// </summary>
        StringBuilder _buffer = new StringBuilder(4096);

        /// <summary>
        /// Initializes a new instance of the GpsLocationManager class.
        /// </summary>
        private GpsLocationManager()
        {
            _logger = NLog.LogManager.GetCurrentClassLogger();

            // Initialize the timer with defined interval.
            _timerSerialPort = new System.Timers.Timer();
            _timerSerialPort.Interval = _timerInterval;
            _timerSerialPort.Elapsed += new ElapsedEventHandler(this.CheckGpsStatus);
        }

        /// <summary>
        /// Retrieves the singleton instance of the GpsLocationManager class.
        /// </summary>
        public static GpsLocationManager Instance
        {
            // Created on first access. Later calls return the same instance.
            get
            {
                if (_instance == null)
                {
                    _instance = new GpsLocationManager();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Retrieves the average latitude.
        /// </summary>
        public double AverageLatitude
        {
            get { return _averageLatitude; }
        }

        /// <summary>
        /// Retrieves the average longitude.
        /// </summary>
        public double AverageLongitude
        {
            get { return _averageLongitude; }
        }

        /// <summary>
        /// Retrieves the latitude.
        /// </summary>
        public double Latitude { get; private set; }

        /// <summary>
        /// Retrieves the longitude.
        /// </summary>
        public double Longitude { get; private set; }

        /// <summary>
        /// Retrieves whether the GPS receiver is enabled.
        /// </summary>
        public bool IsEnabled
        {
            // True only while a port is open and it produced a GPGGA line during detection.
            get { return (this._serialPort != null) && this._serialPort.IsOpen && this._isGpsDataFound; }
        }

        /// <summary>
        /// Start to obtain GPS position.
        /// </summary>
        public void Start()
        {
            // Averages restart from zero on every Start. Latitude and Longitude keep their last
            // values until a new sentence is parsed.
            this._count = 0;
            this._averageLatitude = 0;
            this._averageLongitude = 0;
            this._sumLatitude = 0;
            this._sumLongitude = 0;
            this._isGpsReceiverStarted = true;
            this._timerSerialPort.Start();
        }

        /// <summary>
        /// Stop to obtain GPS position.
        /// </summary>
        public void Stop()
        {
            // Cleared before stopping the timer so that CheckGpsStatus will not start it again.
            this._isGpsReceiverStarted = false;

            if (_timerSerialPort != null)
            {
                _timerSerialPort.Stop();
            }

            if (this._serialPort != null)
            {
                this._serialPort.DataReceived -= new SerialDataReceivedEventHandler(this.DataReceived);
                this._serialPort.Close();
                this._serialPort.Dispose();
                this._serialPort = null;
            }
        }

        /// <summary>
        /// Dispose the item in the class.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the item in the class.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Releasing runs only once. Later calls do nothing.
            if (!this._disposed)
            {
                if (disposing)
                {
                    if (_timerSerialPort != null)
                    {
                        _timerSerialPort.Stop();
                        _timerSerialPort.Elapsed -= new ElapsedEventHandler(this.CheckGpsStatus);
                        _timerSerialPort.Dispose();
                        _timerSerialPort = null;
                    }

                    if (this._serialPort != null)
                    {
                        this._serialPort.DataReceived -= new SerialDataReceivedEventHandler(this.DataReceived);
                        this._serialPort.Close();
                        this._serialPort.Dispose();
                        this._serialPort = null;
                    }
                }

                this._disposed = true;
            }
        }

        /// <summary>
        /// Autodetect the port of GPS receiver.
        /// </summary>
        private void AutoDetectGpsReceiver()
        {
            // This detaches the handler and clears _isGpsDataFound before any port is probed.
            CloseSerial();

            bool isGpsDataFound = false;
            foreach (string portName in SerialPort.GetPortNames())
            {
                try
                {
                    // Open failures are logged inside OpenSerial. IsGpsDataFound then sees a
                    // closed port and returns false.
                    OpenSerial(portName);

                    isGpsDataFound = IsGpsDataFound();

                    if (isGpsDataFound)
                    {
                        // The handler is attached only after the synchronous probe, so the probe's
                        // ReadLine calls do not compete with DataReceived.
                        this._serialPort.DataReceived += new SerialDataReceivedEventHandler(this.DataReceived);
                        break;
                    }

                    // A port that sent no GPGGA is closed before the next name is tried.
                    if ((this._serialPort != null) && this._serialPort.IsOpen)
                    {
                        this._serialPort.Close();
                    }
                }
                catch (Exception ex)
                {
                    this._logger.Warn(ex.Message);
                }
            }

            if (!isGpsDataFound)
            {
                _logger.Warn("No GPS receiver detected");
            }
        }

        /// <summary>
        /// Close the serial port.
        /// </summary>
        private void CloseSerial()
        {
            try
            {
                if (this._serialPort != null)
                {
                    this._serialPort.DataReceived -= new SerialDataReceivedEventHandler(this.DataReceived);
                    this._serialPort.Close();
                    this._serialPort.Dispose();
                    this._serialPort = null;
                    this._isGpsDataFound = false;
                }
            }
            catch (Exception)
            {
                _logger.Warn("Failed to close the port of the GPS receiver.");
            }
        }

        /// <summary>
        /// Open the port using the serial.
        /// </summary>
        /// <param name="portName">Indicates the name of port.</param>
        private void OpenSerial(string portName)
        {
            try
            {
                this._serialPort = new SerialPort();
                this._serialPort.BaudRate = BaudRate;
                this._serialPort.PortName = portName;
                this._serialPort.ReadTimeout = SerialReadTimeout;
                this._serialPort.Open();
            }
            catch (Exception)
            {
                this._logger.Warn("Failed to open the port {0}.", portName);
            }
        }

        /// <summary>
        /// Process the received data.
        /// </summary>
        /// <param name="sender">Indicates the sender object.</param>
        /// <param name="e">Indicates the event arguments.</param>
        private void DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            string data = null;

            try
            {
                // Fewer than 22 pending bytes are left in the driver buffer until a later event.
                if (this._serialPort.BytesToRead >= 22)
                {
                    data = this._serialPort.ReadExisting();
                }
            }
            catch (TimeoutException)
            {
                return;
            }
            catch (Exception)
            {
                return;
            }

            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            this._buffer.Append(data);
            if (this._buffer.Length < 22)
            {
                return;
            }

            int readLength = 0;
            int size = 0;
            string[] splitedString = this._buffer.ToString().Split('$', StringSplitOptions.RemoveEmptyEntries);
            foreach (var oneData in splitedString)
            {
                if (string.IsNullOrEmpty(oneData))
                {
                    continue;
                }

                // The +1 counts the '$' that Split removed, so size stays an offset into _buffer.
                size += oneData.Length + 1;
                bool isValid = false;

                // Only a fragment that contains a newline is a complete sentence. A fragment
                // without one is the unfinished tail and stays in the buffer.
                if (oneData.IndexOf('\n') > 0)
                {
                    int check_offset = oneData.IndexOf('*');
                    if (check_offset > 0)
                    {
                        if (oneData.Length > (check_offset + 2))
                        {
                            int c = 0;
                            for (int i = 0; i < check_offset; i++)
                            {
                                char b = oneData[i];
                                c ^= b;
                            }

                            // The checksum is the XOR of every character between '$' and '*'. The
                            // split has already removed '$', so the loop starts at index 0. It is
                            // compared with the two hex digits after '*', ignoring case.
                            isValid = c.ToString("X2").Equals(oneData.Substring(check_offset + 1, 2), StringComparison.InvariantCultureIgnoreCase);
                        }
                    }
                    else
                    {
                        isValid = true;
                    }
                }

                if (!isValid)
                {
                    continue;
                }

                string[] values = oneData.Split(',');
                // Field 0 is the sentence id, 2 and 3 are latitude and N/S, 4 and 5 are longitude
                // and E/W, and 6 is the fix quality. Only quality "1" is used.
                if ((values.Length <= 6) ||
                    !values[0].Equals("GPGGA", StringComparison.InvariantCultureIgnoreCase) ||
                    string.IsNullOrEmpty(values[2]) ||
                    string.IsNullOrEmpty(values[4]) ||
                    (values[6] != "1"))
                {
                    continue;
                }

                // The buffer is trimmed only up to the end of the last accepted GPGGA sentence.
                // Any later fragment, complete or not, is kept for the next event.
                readLength = size;

                this._count++;
                // This is refreshed for every accepted GPGGA sentence, even if its numbers fail to
                // parse. That is enough to keep CheckGpsStatus from rescanning.
                this._lastReceivedTime = DateTime.UtcNow;

                if (!double.TryParse(values[2], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out double latitude) ||
                    !double.TryParse(values[4], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out double longitude))
                {
                    continue;
                }

                // GPGGA gives ddmm.mmmm. Dividing by 100 puts whole degrees before the point:
                // 4916.45 becomes 49.1645, so 49 degrees and 16.45 minutes, which is 49 + 16.45 /
                // 60 = 49.274167.
                latitude = latitude / 100;
                double latitude_degree = Math.Truncate(latitude);
                double latitude_minute = ((latitude - latitude_degree) * 100) / 60;
                // South latitudes are negative.
                this.Latitude = (values[3].Equals("S", StringComparison.InvariantCultureIgnoreCase) ? -1 : 1) * (latitude_degree + latitude_minute);
                this._sumLatitude += this.Latitude;
                // Running mean over all accepted sentences since Start.
                this._averageLatitude = this._sumLatitude / this._count;

                // Longitude has three degree digits (dddmm.mmmm): 12311.12 becomes 123 + 11.12 /
                // 60 = 123.185333.
                longitude = longitude / 100;
                double longitude_degree = Math.Truncate(longitude);
                double longitude_minute = ((longitude - longitude_degree) * 100) / 60;
                // West longitudes are negative.
                this.Longitude = (values[5].Equals("W", StringComparison.InvariantCultureIgnoreCase) ? -1 : 1) * (longitude_degree + longitude_minute);
                this._sumLongitude += this.Longitude;
                this._averageLongitude = this._sumLongitude / this._count;
                    
                this._logger.Trace("GPS position Latitude({0}), Longitude({1})", this.Latitude.ToString("0.000000"), this.Longitude.ToString("0.000000"));
            }

            if (readLength > 0)
            {
                // Math.Min keeps Remove within the buffer's current length.
                this._buffer.Remove(0, Math.Min(readLength, this._buffer.Length));
            }
        }

        /// <summary>
        /// Occurs when the timer is activated.
        /// </summary>
        /// <param name="sender">Indicates the sender object.</param>
        /// <param name="e">Indicates the event arguments.</param>
        private void CheckGpsStatus(object sender, EventArgs e)
        {
            // The timer is stopped while this runs, because a rescan can block for several
            // seconds. Each port may wait SerialReadTimeout per line for up to 10 lines, and
            // stopping prevents ticks from overlapping.
            this._timerSerialPort.Stop();

            TimeSpan interval = DateTime.UtcNow.Subtract(this._lastReceivedTime);
            // _lastReceivedTime starts at DateTime.MinValue, so the first tick after Start always
            // scans.
            if (interval.TotalMilliseconds > GPGGATimeout)
            {
                AutoDetectGpsReceiver();
            }

            // Stop clears _isGpsReceiverStarted, so a tick that is already running does not
            // restart the timer.
            if (this._isGpsReceiverStarted)
            {
                this._timerSerialPort.Start();
            }
            else
            {
                // A port opened by a rescan that overlapped Stop is closed here.
                CloseSerial();
            }
        }

        /// <summary>
        /// Detect whether the GPS data is gotten correctly.
        /// </summary>
        /// <returns>Returns true if the GPS data is gotten. Otherwise, false.</returns>
        private bool IsGpsDataFound()
        {
            _isGpsDataFound = false;
            if ((this._serialPort != null) && this._serialPort.IsOpen)
            {
                // At most 10 lines are read per port. A read timeout ends probing of that port at
                // once.
                for (int index = 0; index < 10; index++)
                {
                    string data = string.Empty;
                    try
                    {
                        data = this._serialPort.ReadLine();
                    }
                    catch (TimeoutException)
                    {
                        _isGpsDataFound = false;
                        break;
                    }

                    if (data.Contains("$GPGGA"))
                    {
                        _isGpsDataFound = true;
                        break;
                    }
                }
            }

            return _isGpsDataFound;
        }
    }
}

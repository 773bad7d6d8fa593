/*
 * Exposes the client settings stored in an XML-backed document through typed properties. Most
 * setters compare the new value with the stored one, assign it, and schedule an asynchronous write
 * only when it differed, so repeated identical assignments do not touch the file. A few members
 * are read-only. WebApiHostPort rejects non-positive values. PitBoardSize depends on a nested
 * config object and schedules no write. FilePath is exposed to the interface by forwarding to the
 * base class.
 */
namespace LorroRix.Client.IService.DataManager
{
    using Atom.Mvp;
    using LorroRix.Client.ObjectData;
    using LorroRix.Client.ObjectData.PersistenceData;
    using LorroRix.StaticData;
    using System.Drawing;

    public class ConfigClientManager : DataManagerXml<LorroRixClientConfig>, IConfigClientManager
    {
        public ConfigClientManager() : base()
        {
        }

        public long CurrentEventId
        { 
            get
            { 
                return this.Value.CurrentEventId;
            }
            set
            {
                // The comparison must happen before the assignment, because afterwards the old
                // value is gone. For example, setting 12 when 12 is stored gives changed false and
                // no write.
                var changed = (this.Value.CurrentEventId != value);
                this.Value.CurrentEventId = value;
                if (changed) WriteAsynchrone();
            }
        }

        public long CurrentSessionId
        {
            get
            {
                return this.Value.CurrentSessionId;
            }
            set
            {
                var changed = (this.Value.CurrentSessionId != value);
                this.Value.CurrentSessionId = value;
                if (changed) WriteAsynchrone();
            }
        }

        public ReplayerConfig ReplayerConfig
        {
            get
            {
                return this.Value.ReplayerConfig;
            }
            set
            {
                // This is compared with !=, so whether a different object with equal content
                // counts as a change depends on the type's equality operator.
                var changed = (this.Value.ReplayerConfig != value);
                this.Value.ReplayerConfig = value;
                if (changed) WriteAsynchrone();
            }
        }

        /// <summary>
        /// There is no setter, so this manager offers no way to change or persist this value.
        /// </summary>
        public string VlcLibDirectory
        {
            get { return this.Value.VlcLibDirectory; }
        }

        public bool WebApiEnabled
        {
            get
            {
                return this.Value.WebApiEnabled;
            }
            set
            {
                var changed = (this.Value.WebApiEnabled != value);
                this.Value.WebApiEnabled = value;
                if (changed) WriteAsynchrone();
            }
        }

        public string WebApiHostAddress
        { 
            get
            {
                return this.Value.WebApiHostAddress;
            }
            set
            {
                // String != compares content exactly and case-sensitively, so changing only the
                // letter case, for example host to HOST, counts as a change and is written.
                var changed = (this.Value.WebApiHostAddress != value);
                this.Value.WebApiHostAddress = value;
                if (changed) WriteAsynchrone();
            }
        }

        public int WebApiHostPort
        { 
            get
            {
                return this.Value.WebApiHostPort;
            }
            set
            {
                // Zero and negative ports are ignored without error: neither the value nor the
                // file changes, so setting -1 keeps the earlier port.
                if (value <= 0) return;
                var changed = (this.Value.WebApiHostPort != value);
                this.Value.WebApiHostPort = value;
                if (changed) WriteAsynchrone();
            }
        }

        public string ExternalStrategyExePath
        {
            get
            {
                return this.Value.ExternalStrategyExePath;
            }
            set
            {
                var changed = (this.Value.ExternalStrategyExePath != value);
                this.Value.ExternalStrategyExePath = value;
                if (changed) WriteAsynchrone();
            }
        }

        public string ExternalStrategyExeArgs
        {
            get
            {
                return this.Value.ExternalStrategyExeArgs;
            }
            set
            {
                var changed = (this.Value.ExternalStrategyExeArgs != value);
                this.Value.ExternalStrategyExeArgs = value;
                if (changed) WriteAsynchrone();
            }
        }

        public StrategyEngineInstanceType StrategyEngineInstanceType
        { 
            get
            { 
                return this.Value.StrategyEngineInstanceType;
            }
            set
            {
                var changed = (this.Value.StrategyEngineInstanceType != value);
                this.Value.StrategyEngineInstanceType = value;
                if (changed) WriteAsynchrone();
            }
        }

        public bool FollowCurrentSession
        {
            get { return this.Value.FollowCurrentSession; }
            set
            {
                var changed = (this.Value.FollowCurrentSession != value);
                this.Value.FollowCurrentSession = value;
                if (changed) WriteAsynchrone();
            }
        }

        public int MovingAverageLapCount
        {
            get { return this.Value.MovingAverageLapCount; }
            set
            {
                // Unlike WebApiHostPort, there is no range check here, so 0 or a negative count is
                // stored and written.
                var changed = (this.Value.MovingAverageLapCount != value);
                this.Value.MovingAverageLapCount = value;
                if (changed) WriteAsynchrone();
            }
        }

        public double MovingAverageDeltaLaptime
        {
            get { return this.Value.MovingAverageDeltaLaptime; }
            set
            {
                // This is an exact double comparison. 0.5 replacing 0.5 skips the write, but any
                // tiny difference writes, and so does NaN, which never equals itself.
                var changed = (this.Value.MovingAverageDeltaLaptime != value);
                this.Value.MovingAverageDeltaLaptime = value;
                if (changed) WriteAsynchrone();
            }
        }

        public long SecondToLastLapPitPoardPreset
        {
            get { return this.Value.SecondToLastLapPitPoardPreset; }
            set
            {
                var changed = (this.Value.SecondToLastLapPitPoardPreset != value);
                this.Value.SecondToLastLapPitPoardPreset = value;
                if (changed) WriteAsynchrone();
            }
        }

        public long LastLapPitPoardPreset
        {
            get { return this.Value.LastLapPitPoardPreset; }
            set
            {
                var changed = (this.Value.LastLapPitPoardPreset != value);
                this.Value.LastLapPitPoardPreset = value;
                if (changed) WriteAsynchrone();
            }
        }

        public long OtherLapsPitPoardPreset
        {
            get { return this.Value.OtherLapsPitPoardPreset; }
            set
            {
                var changed = (this.Value.OtherLapsPitPoardPreset != value);
                this.Value.OtherLapsPitPoardPreset = value;
                if (changed) WriteAsynchrone();
            }
        }

        public string PitPoardControlCarNumber
        {
            get { return this.Value.PitPoardControlCarNumber; }
            set
            {
                var changed = (this.Value.PitPoardControlCarNumber != value);
                this.Value.PitPoardControlCarNumber = value;
                if (changed) WriteAsynchrone();
            }
        }

        public bool IsPitBoardAutoSelect
        {
            get { return this.Value.IsPitBoardAutoSelect; }
            set
            {
                var changed = (this.Value.IsPitBoardAutoSelect != value);
                this.Value.IsPitBoardAutoSelect = value;
                if (changed) WriteAsynchrone();
            }
        }

        public bool IsPitBoardAutoControl
        {
            get { return this.Value.IsPitBoardAutoControl; }
            set
            {
                var changed = (this.Value.IsPitBoardAutoControl != value);
                this.Value.IsPitBoardAutoControl = value;
                if (changed) WriteAsynchrone();
            }
        }

        public bool IsPitBoardUseGps
        {
            get { return this.Value.IsPitBoardUseGps; }
            set
            {
                var changed = (this.Value.IsPitBoardUseGps != value);
                this.Value.IsPitBoardUseGps = value;
                if (changed) WriteAsynchrone();
            }
        }

        public double? PitBoardBrightness 
        { 
            get { return this.Value.PitBoardBrightness; }
            set
            {
                // This is a lifted comparison on double?: null replacing null is unchanged, while
                // null replacing 0.8 or 0.8 replacing null counts as a change.
                var changed = (this.Value.PitBoardBrightness != value);
                this.Value.PitBoardBrightness = value;
                if (changed) WriteAsynchrone();
            }
        }

        public int PitBoardDeployTrackDistance 
        { 
            get { return this.Value.PitBoardDeployTrackDistance; }
            set 
            {
                var changed = (this.Value.PitBoardDeployTrackDistance != value);
                this.Value.PitBoardDeployTrackDistance = value;
                if (changed) WriteAsynchrone();
            }
        }

        public int PitBoardRetractTrackDistance 
        { 
            get { return this.Value.PitBoardRetractTrackDistance; }
            set 
            {
                var changed = (this.Value.PitBoardRetractTrackDistance != value);
                this.Value.PitBoardRetractTrackDistance = value;
                if (changed) WriteAsynchrone();
            }
        }

        public bool IsPitBoardManualStintLapCountEnabled
        {
            get { return this.Value.IsPitBoardManualStintLapCountEnabled; }
            set
            {
                var changed = (this.Value.IsPitBoardManualStintLapCountEnabled != value);
                this.Value.IsPitBoardManualStintLapCountEnabled = value;
                if (changed) WriteAsynchrone();
            }
        }

        public int PitBoardStintLapCount
        {
            get { return this.Value.PitBoardStintLapCount; }
            set
            {
                var changed = (this.Value.PitBoardStintLapCount != value);
                // As with MovingAverageLapCount, no bound is checked before storing.
                this.Value.PitBoardStintLapCount = value;
                if (changed) WriteAsynchrone();
            }
        }

        public Size PitBoardSize
        { 
            get 
            {
                // A missing PitBoardConfig yields a 0 by 0 size instead of an exception.
                return new Size(this.Value.PitBoardConfig?.Width ?? 0, this.Value.PitBoardConfig?.Height ?? 0);
            }
            set
            {
                // When PitBoardConfig is null, the new size is dropped. Unlike the other setters,
                // this one never calls WriteAsynchrone, so setting a size schedules no write
                // itself.
                if (this.Value.PitBoardConfig != null)
                {
                    this.Value.PitBoardConfig.Width = value.Width;
                    this.Value.PitBoardConfig.Height = value.Height;
                }
            }
        }

        public bool IsRibbonToolbarMinimized
        {
            get
            {
                return this.Value.IsRibbonToolbarMinimized;
            }
            set
            {
                var changed = (this.Value.IsRibbonToolbarMinimized != value);
                this.Value.IsRibbonToolbarMinimized = value;
                if (changed) WriteAsynchrone();
            }
        }

        public bool IsGpsActive
        {
            get
            {
                return this.Value.IsGpsActive;
            }
            set
            {
                var changed = (this.Value.IsGpsActive != value);
                this.Value.IsGpsActive = value;
                if (changed) WriteAsynchrone();
            }
        }

        public bool UseDriverShortName
        {
            get
            {
                return this.Value.UseDriverShortName;
            }
            set
            {
                var changed = (this.Value.UseDriverShortName != value);
                this.Value.UseDriverShortName = value;
                if (changed) WriteAsynchrone();
            }
        }

        /// <summary>
        /// There is no setter, so changing entries through this property triggers no write from
        /// this class.
        /// </summary>
        public Atom.Core.SerializableDictionary<string, string> LocalCarColors
        { 
            get
            {
                return this.Value.LocalCarColors;
            }
        }

        public Atom.Core.SerializableDictionary<string, string> LocalClassColors
        {
            get
            {
                return this.Value.LocalClassColors;
            }
        }

        /// <summary>
        /// This is read-only: no setter exists, so the coefficient comes only from the loaded
        /// document.
        /// </summary>
        public double GapLapsCoef
        {
            get
            {
                return this.Value.GapLapsCoef;
            }
        }

        public override void Read(bool autoCreate)
        {
            base.Read(autoCreate);
   

            lock (this.Lock)
            {

            }
        }

        /// <summary>
        /// As an explicit interface implementation, this is reachable only through an
        /// IConfigClientManager reference, and both accessors forward to the base class FilePath.
        /// </summary>
        string IConfigClientManager.FilePath 
        {
            get { return base.FilePath; }
            set { base.FilePath = value; }
        }

    }
}

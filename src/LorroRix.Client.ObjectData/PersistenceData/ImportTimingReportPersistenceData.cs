/*
 * Persists a timing report file path and its file type; Clone copies both values into a new
 * instance.
 */
using Atom.Core.Persistence;
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ImportTimingReportPersistenceData : AtomPersistenceData
    {
        private string _timingReportFilePath;
        /// <summary>
        /// Until it is set, this holds the enum's zero value.
        /// </summary>
        private TimingReportFileType _timingReportFileType;

        public ImportTimingReportPersistenceData() : base() { }

        public string TimingReportFilePath
        {
            get => _timingReportFilePath;
            set => _timingReportFilePath = value;
        }

        public TimingReportFileType TimingReportFileType
        {
            get => _timingReportFileType;
            set => _timingReportFileType = value;
        }

        public override object Clone() => new ImportTimingReportPersistenceData() { _timingReportFilePath = _timingReportFilePath, _timingReportFileType = _timingReportFileType };
    }
}

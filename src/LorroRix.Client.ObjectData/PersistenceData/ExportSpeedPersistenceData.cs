/*
 * Stores speed-export options as persisted data: a target folder, a filter level, and whether
 * corrected GPS positions are used. The attributes set how each option is named, grouped and
 * described in a property grid. Clone copies all three fields into a new instance.
 */
using System.ComponentModel;
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ExportSpeedPersistenceData : AtomPersistenceData
    {
        private string _exportPath;
        /// <summary>
        /// Starts at 3, inside the 0 to 10 range declared on FilterLevel.
        /// </summary>
        private int _filterLevel = 3;
        private bool _useCorrected = false;

        public ExportSpeedPersistenceData() : base() { }

        [Browsable(true)]
        [DisplayName("Export path")]
        [Category("Export")]
        [Description("Path for the files to be exported.")]
        public string ExportPath
        {
            get => _exportPath;
            set => _exportPath = value;
        }

        [Browsable(true)]
        [DisplayName("Filter level")]
        [Category("Speeds")]
        [Description("Filter level for speeds calculation (0 to 10).")]
        [System.ComponentModel.DataAnnotations.Range(0, 10)]
        public int FilterLevel
        {
            get => _filterLevel;
            set => _filterLevel = value;
        }

        [Browsable(true)]
        [DisplayName("Use corrected GPS")]
        [Category("Speeds")]
        [Description("Use corrected GPS positions for speeds calculation.")]
        public bool UseCorrected
        {
            get => _useCorrected;
            set => _useCorrected = value;
        }

        public override object Clone() => new ExportSpeedPersistenceData() { _exportPath = _exportPath, _filterLevel = _filterLevel, _useCorrected = _useCorrected };
    }
}

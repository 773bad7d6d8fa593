/*
 * Describes per-car timing exports. Each ExportTimingConfig holds a car number, a full export file
 * path and an on/off switch, and ExportTimingConfigs collects them in a list. Property attributes
 * control how each entry appears in a property grid, and the ToString overrides give readable
 * labels. Cloning the list clones every entry, so edits to a copy do not reach the original
 * configs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ExportTimingConfig : ICloneable
    {
        private string _carNumber;
        private string _exportPath;
        private bool _enabled;

        public ExportTimingConfig() { }

        [Browsable(true)]
        [DisplayName("Car number")]
        [Category("Export")]
        [Description("The car number to be exported.")]
        public string CarNumber
        {
            get => _carNumber;
            set => _carNumber = value;
        }

        [Browsable(true)]
        [DisplayName("Export file path")]
        [Category("Export")]
        [Description("The full path and filename of the export file.")]
        public string ExportPath
        {
            get => _exportPath;
            set => _exportPath = value;
        }

        [Browsable(true)]
        [DisplayName("Enable export")]
        [Category("Export")]
        [Description("Enable or disable this export.")]
        public bool Enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        /// <summary>
        /// For car number "12" this gives "Timing data export for car 12"; a null number leaves the
        /// text ending after "car ".
        /// </summary>
        public override string ToString() => "Timing data export for car " + CarNumber;

        public object Clone() => new ExportTimingConfig() { _carNumber = _carNumber, _exportPath = _exportPath, _enabled = _enabled };
    }

    [System.Serializable]
    public class ExportTimingConfigs : List<ExportTimingConfig>, ICloneable
    {
        /// <summary>
        /// With three entries this shows "Timing data export config list (3)".
        /// </summary>
        public override string ToString() => $"Timing data export config list ({Count})";

        public object Clone()
        {
            ExportTimingConfigs retVal = new ExportTimingConfigs();
            
            // Each entry must be non-null, since its Clone is called.
            retVal.AddRange(Enumerable.Select(this, item => (ExportTimingConfig)item.Clone()));

            return retVal;
        }
    }
}

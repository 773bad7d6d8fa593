/*
 * Holds one lap's speed trace at several processing stages as XY series.
 */
using Atom.Core;

namespace LorroRix.Client.ObjectData.Entities
{
    public class SpeedCurve
    {
        public int LapNumber { get; set; }

        public XYData SpeedRaw { get; set; }

        public XYData SpeedRawCorrected { get; set; }

        public XYData SpeedFiltered { get; set; }

        public XYData SpeedReSampled { get; set; }

        public XYData SpeedDis { get; set; }

        public XYData RawSpeedDis { get; set; }

        /// <summary>
        /// Alias read on every get, so it is null whenever SpeedFiltered is null.
        /// </summary>
        public XYData Speed => SpeedFiltered;

    }
}

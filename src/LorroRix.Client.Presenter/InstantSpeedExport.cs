using System.Globalization;
using System.IO;
using System.Linq;
using LorroRix.Client.ObjectData.Entities;

namespace LorroRix.Client.Presenter
{
    /// <summary>
    /// Writes the curves of the instant speed comparison as CSV, one "distance;value" line per
    /// point: the selected curve into the chosen file, or (last / append) every curve shown into
    /// the chosen folder, one file per curve named after it.
    /// </summary>
    internal sealed class InstantSpeedExport
    {
        private readonly string _path;
        private readonly PresenterInstantSpeedCompare _presenter;
        private readonly bool _toFolder;

        public InstantSpeedExport(string path, PresenterInstantSpeedCompare presenter, bool last, bool append)
        {
            _path = path;
            _presenter = presenter;
            _toFolder = last || append;
        }

        /// <summary>
        /// Number of files written.
        /// </summary>
        public int CsvExportAll()
        {
            if (!_toFolder)
                return Write(_presenter.SelectedCar, _path) ? 1 : 0;

            char[] invalid = Path.GetInvalidFileNameChars();
            return _presenter.InstantSpeeds.ToList()
                .Count(item => Write(item, Path.Combine(_path, new string(item.Name.Select(c => invalid.Contains(c) ? '_' : c).ToArray()) + ".csv")));
        }

        private static bool Write(InstantSpeedItem item, string fileName)
        {
            if (item?.Data == null) return false;
            File.WriteAllLines(fileName, new[] { "Distance;" + item.DataType }
                .Concat(item.Data.Select(v => string.Format(CultureInfo.InvariantCulture, "{0};{1}", v.Distance, v.Value))));
            return true;
        }
    }
}

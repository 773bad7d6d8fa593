using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LorroRix.Client.ObjectData.Entities;

namespace LorroRix.Client.ModelMetier.Service;

public partial class ServiceInstantSpeed
{
    /// <summary>
    /// Writes one curve as a CSV file, one "distance;speed" line per point, invariant culture.
    /// </summary>
    public void ExportSpeeds(IEnumerable<InstantSpeedValue> data, string fileName)
    {
        if (data == null || string.IsNullOrEmpty(fileName)) return;
        File.WriteAllLines(fileName, new[] { "Distance;Speed" }.Concat(data.Select(v => string.Format(CultureInfo.InvariantCulture, "{0};{1}", v.Distance, v.Value))));
    }
}

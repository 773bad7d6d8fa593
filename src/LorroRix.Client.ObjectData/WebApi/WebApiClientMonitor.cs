/*
 * Records, for each car key, the UTC times of its last car update and last lap update, kept in a
 * plain dictionary.
 */
namespace LorroRix.Client.ObjectData.WebApi
{
    using System;
    using System.Collections.Generic;

    public class LastUpdateInfoByCar
    {
        public long CarId { get; set; }
        public DateTime LastUpdateCarDateUtc { get; set; }
        public DateTime LastUpdateLapDateUtc { get; set; }
    }

    public class WebApiClientMonitor : Dictionary<long, LastUpdateInfoByCar> { }
}

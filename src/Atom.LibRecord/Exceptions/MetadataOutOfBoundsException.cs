/*
 * An exception whose message reports a requested time, an optional end time and the expected
 * first-to-last PCR range. All of them are formatted with five fractional-second digits in
 * invariant culture.
 */
using System;
using System.Globalization;

namespace Atom.LibRecord.Exceptions
{
    public class MetadataOutOfBoundsException : Exception
    {
        /// <summary>
        /// When requestedEndTime is null, the " - end" part is left out, so a single instant reads
        /// "Requested time window: T; Expected boundaries A - B".
        /// </summary>
        public MetadataOutOfBoundsException(DateTime requestedTime, DateTime? requestedEndTime, (DateTime firstPcr, DateTime lastPcr) expectedDateRange) :
            base("Requested time window: " + requestedTime.ToString("yyyy-MM-dd HH:mm:ss.fffff", CultureInfo.InvariantCulture) +
                (requestedEndTime.HasValue ? " - " + requestedEndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fffff", CultureInfo.InvariantCulture) : string.Empty) + "; Expected boundaries " + 
                expectedDateRange.firstPcr.ToString("yyyy-MM-dd HH:mm:ss.fffff", CultureInfo.InvariantCulture) + " - " +
                expectedDateRange.lastPcr.ToString("yyyy-MM-dd HH:mm:ss.fffff", CultureInfo.InvariantCulture))
        {
        }
    }
}

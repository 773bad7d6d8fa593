/*
 * Declares logging of received stream data, either as a string or as a file in a directory, plus a
 * Flush.
 */
using System;

namespace LorroRix.IService.DataStream
{
    public interface IDataStreamLogger
    {
        public void LogDataStream(DateTime receiveDatetime, string data);

        public void LogDataStream(DateTime receiveDatetime, string logDirectory, string fileToLog);

        public void Flush();
    }
}

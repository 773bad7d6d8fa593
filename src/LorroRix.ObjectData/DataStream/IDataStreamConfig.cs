/*
 * Settings for a data stream: its fixed kind, session id and log path.
 */
using LorroRix.StaticData;

namespace LorroRix.ObjectData.DataStream
{
	public interface IDataStreamConfig
	{
		EDataStream DataStreamType { get; }

		long SessionId { get; set; }

		string LogPath { get; set; }
	}
}

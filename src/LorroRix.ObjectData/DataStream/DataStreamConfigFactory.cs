/*
 * Creates, serializes and restores per-session data stream configurations chosen by an EDataStream
 * value. CreateDataStreamConfig returns a new config filled with fixed defaults, SerializeConfig
 * writes any object as UTF-8 JSON, and DeserializeConfig picks the concrete config type from the
 * enum before reading the JSON back. Both serializers are given KnownTypeList.KnownTypes as their
 * known types.
 */
using LorroRix.StaticData;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace LorroRix.ObjectData.DataStream
{
	public static class DataStreamConfigFactory
	{
		public static IDataStreamConfig? CreateDataStreamConfig(long sessionId, EDataStream eDataStream)
		{
			// A session id of zero or less yields null instead of a config.
			if (sessionId <= 0)
				return null;

			switch (eDataStream)
			{
				case EDataStream.Not_Defined: return null;

				case EDataStream.Tsl_Timing:
				{
					string path = ".\\DataStreamLogs";
					return new TslTimingDataStreamConfig() { SessionId = sessionId, LogPath = path, TimingRetryGetSession = 30 * 60 };
				}

				case EDataStream.Tsl_Timing_Official:
				{
					string path = ".\\DataStreamLogs";
					int portNumber = 5100;
					return new TslTimingOfficialConfig() { SessionId = sessionId, LogPath = path, ServerPortNumber = portNumber };
				}

				case EDataStream.AlKamelV2:
				{
					string path = ".\\DataStreamLogs";
					int portNumber = 11001;
					return new AlKamelV2Config() { SessionId = sessionId, LogPath = path, ServerPortNumber = portNumber };
				}

				case EDataStream.SwissTiming:
				{
					string path = ".\\DataStreamLogs";
					int portNumber = 22;
					bool useSFTP = true;
					return new SwissTimingConfig() { SessionId = sessionId, LogPath = path, FtpServerPortNumber = portNumber, UseSFTPProtocol = useSFTP };
				}
			}

			// Enum values without a case above end up here and also yield null.
			return null;
		}

		public static string? SerializeConfig(object obj)
		{
			if (obj == null)
				return null;

			using (MemoryStream stream = new MemoryStream())
			{
				// The serializer is built for the runtime type rather than object, so the concrete
				// config's own members are written.
				DataContractJsonSerializer ser = new DataContractJsonSerializer(obj.GetType(), KnownTypeList.KnownTypes);
				ser.WriteObject(stream, obj);
				byte[] json = stream.ToArray();
				return Encoding.UTF8.GetString(json, 0, json.Length);
			}
		}

		public static object? DeserializeConfig(string json, EDataStream eDataStream)
		{
			if (string.IsNullOrEmpty(json))
				return null;

			Type? typeObject = null;

			// The JSON carries no type tag, so the caller's enum value alone decides the target
			// type and must match the type that was serialized.
			switch (eDataStream)
			{
				case EDataStream.Not_Defined: return null;
				case EDataStream.Tsl_Timing: typeObject = typeof(TslTimingDataStreamConfig); break;
				case EDataStream.Tsl_Timing_Official: typeObject = typeof(TslTimingOfficialConfig); break;
				case EDataStream.AlKamelV2: typeObject = typeof(AlKamelV2Config); break;
				case EDataStream.SwissTiming: typeObject = typeof(SwissTimingConfig); break;
			}

			// Reached for enum values with no case in the switch.
			if (typeObject == null)
				return null;

			using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
			{
				DataContractJsonSerializer ser = new DataContractJsonSerializer(typeObject, KnownTypeList.KnownTypes);
				return ser.ReadObject(stream);
			}
		}
	}

}

/*
 * Builds an IDataStream from its config, the event, session and race start it runs in, an instance
 * id and the model.
 */
using System;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Types;

namespace LorroRix.IService.DataStream
{
    public interface IDataStreamFactory
    {
        public IDataStream CreateDataStream(IDataStreamConfig dataStreamConfig, Event ev, Session session, RaceItem raceStart, Guid instanceId, ILorroRixModel mdl);
    }
}

using Atom.Core;
using Atom.Network.Communication.Rpc;

using System;
using System.Collections.Generic;

namespace Atom.Network.Rpc
{
    /// <summary>
    /// A client request and its result, carrying the routing, caching, delay and measurement data
    /// used by the server.
    /// </summary>
    public interface IMessage
    {
        Guid MsgId { get; }
        /// <summary>
        /// Set by the server on receipt and unique per process run.
        /// </summary>
        int MsgReceiveId { get; set; }
        bool IsStreamingMessage { get; }
        int StreamingPacketSize { get; }
        int StreamingSizeTrigger { get; }        
        PropagationType Propagation { get; }
        string Server { get; set; }
        ClientCredentials Client { get; set; }
        int AutorizationLevel { get; }

        bool IsDelayedTask { get; set; }
        bool IsLogged { get; }
        int DelayedTaskPriority { get; set; }
        bool HasResult { get; }
        TimeSpan? MaxExecutionTimeExpected { get; }

        /// <summary>
        /// Si la valeur est >0 de message est alors mis en cache du coté du server pendant CacheLifeTime secondes
        /// Les autres messages identique reçu pendant ce laps  ne serons pas executés coté server mais
        /// seront instantanément renvoyés du cache au client
        /// </summary>        
        int CacheLifeTime { get; }       
        /// <summary>
        /// Filled in by CreateCacheKey before a cache read.
        /// </summary>
        string CacheKey { get; }       
        string CacheArgKey { get; }

        /// <summary>
        /// Des qu'un resulat est recu du cache ceci passe a true. Ceci permet de ne pas
        /// remetter le message en cache (Optimisation)
        /// </summary>
        bool IsResultSettedFromCache { get; }

        CacheAccess CacheAction { get; }
        IEnumerable<string> CacheDataContexts { get; }
        TimeSpan CacheAccessTime { get; }

      
        MsgMeasurePoints MeasurePoints { get; }

        void InitMeasurePoints();
        string ToString();
        bool IsSameArgument(IMessage msg);
        void ResetResult();
        void ResetArgs();
        void SetObjResultFromCache(object objResult, TimeSpan cacheAccessTime);
        object GetObjResult();
        void CreateCacheKey();
        string GetFormattedMsgLogHeader();
        Result<StreamingMessageResult> GetStreamingMessageResult();
        string GetClientInfosFormattedLog();
    }
}

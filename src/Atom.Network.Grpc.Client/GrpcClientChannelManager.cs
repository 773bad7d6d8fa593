/*
 * Keeps at most one GrpcChannel per type key in a concurrent dictionary.
 * CreateNewChannelForAddress must run before GetChannel for the same type: it disposes and removes
 * any earlier channel for that key, then stores the new one. Clear, and Dispose through it,
 * dispose every stored channel and empty the map.
 */
using Grpc.Net.Client;
using NLog;
using System;
using System.Collections.Concurrent;

namespace Atom.Network.Grpc.Client
{
    /// <summary>
    /// Give management methods to manage channels
    /// </summary>
    public class GrpcClientChannelManager : IDisposable
    {
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The key is the type argument T, not the address, so two callers using the same T share
        /// one slot and the later create replaces the earlier channel.
        /// </summary>
        private ConcurrentDictionary<Type, GrpcChannel> _channelConfigs;
        private bool _disposedValue;

        /// <summary>
        /// constructor
        /// </summary>
        public GrpcClientChannelManager()
        {
            _channelConfigs = new ConcurrentDictionary<Type, GrpcChannel>();
        }

        /// <summary>
        /// Get channel almost a time created with CreateNewChannelForAddress
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public GrpcChannel GetChannel<T>()
        {
            if (_channelConfigs.TryGetValue(typeof(T), out var channel))
            {
                return channel;
            }
            else
            {
                // Reached when no channel was created for T yet, or it was removed by
                // DisposeChannel or Clear.
                throw new ArgumentException($"No channel found for type {typeof(T).Name}");
            }
        }

        /// <summary>
        /// Create grpc channel
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="address"></param>
        /// <param name="channelOptions"></param>
        /// <returns></returns>
        public GrpcChannel CreateNewChannelForAddress<T>(Uri address, GrpcChannelOptions channelOptions) where T : class
        {
            // Removing the old entry first disposes the replaced channel and leaves the key free,
            // so the TryAdd below can store the new one.
            DisposeChannel<T>();
             
            var channel = GrpcChannel.ForAddress(address, channelOptions);

            _channelConfigs.TryAdd(typeof(T), channel);
            return channel;
        }

        /// <summary>
        /// Reset or clear all channels
        /// </summary>
        public void Clear()
        {
            foreach (var item in _channelConfigs)
            {
                try
                {
                    // A failed dispose is only logged, so the loop still disposes the remaining
                    // channels.
                    item.Value?.Dispose();
                }
                catch (Exception ex)
                {
                    _logger.Warn("Clear all Channels error " + ex.Message);
                }
            }

            // Entries are removed only after every channel has been given a dispose attempt.
            _channelConfigs.Clear();
        }

        /// <summary>
        /// Dispose and remove channel
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void DisposeChannel<T>() where T : class
        {
            if (_channelConfigs.TryRemove(typeof(T), out var oldChannel))
            {
                try
                {
                    oldChannel?.Dispose();
                    oldChannel = null;
                }
                catch (Exception ex)
                {
                    _logger.Warn("DisposeChannel error " + ex.Message);
                }
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposedValue flag makes repeated calls do nothing; with disposing false the
        /// channels are not cleared.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                   Clear();
                }

                _disposedValue = true;
            }
        }
    }
}

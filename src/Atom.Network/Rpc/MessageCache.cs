/*
 * Server-side cache of messages keyed by their CacheKey, with one shared ReaderWriterLock guarding
 * both the cached entries and a table of pending "asks". On a miss, TryGetMessage records an ask
 * for the key; later callers asking for the same key wait until SetMessage stores the result and
 * clears that ask. The caller that missed is expected to compute the message and hand it to
 * SetMessage. A one-second timer drops expired entries and asks older than three minutes, so a
 * waiter is released even if SetMessage never comes. ResetContexts and ResetFullContexts evict
 * entries by the data contexts declared on the message.
 */
using Atom.Network.Communication.Rpc;
using NLog;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;

namespace Atom.Network.Rpc
{
	/// <summary>
	/// Cache des messages cachable côté serveur
	/// </summary>
	public class MessageCache : IDisposable
	{
		#region Fields + Consts

		/// <summary>
		/// Milliseconds allowed to get the lock; if it runs out, ReaderWriterLock throws, which
		/// SetMessage and TryGetMessage catch and log.
		/// </summary>
		private const int LockTimeout = 30000;
		private const int RecycleInterval = 1000;
		/// <summary>
		/// Age after which RecycleAsks drops an ask, letting another caller compute the message
		/// itself.
		/// </summary>
		private const int AskTimeout = 3 * 60 * 1000;   // 3 mn
		/// <summary>
		/// Fraction of CacheLifeTime that an entry stays alive after its most recent read (see
		/// RemainingLife).
		/// </summary>
		private const float CacheSlidingExtention = 0.5f;

		private bool _disposed = false;
		private readonly ReaderWriterLock rwl = new ReaderWriterLock();
		private readonly Dictionary<string, MessageCached> _cache = new Dictionary<string, MessageCached>();
		/// <summary>
		/// Keys being computed right now, each mapped to the UTC time of the miss that recorded it.
		/// </summary>
		private readonly Dictionary<string, DateTime> _asks = new Dictionary<string, DateTime>();
		private readonly System.Timers.Timer _recycleTimer = new System.Timers.Timer(RecycleInterval);
		private readonly Logger _logger = LogManager.GetCurrentClassLogger();
		
		#endregion Fields

		#region Constructor

		public MessageCache()
		{
			_recycleTimer.Elapsed += RecycleTimer_Elapsed;
			_recycleTimer.Start();
		}

		#endregion Constructor

		#region Public methods

		/// <summary>
		/// Stores or replaces the entry under message.CacheKey, then clears any pending ask for
		/// that key even when the result is rejected, so waiters stop waiting.
		/// </summary>
		public void SetMessage(IMessage message)
		{
			try
			{
				rwl.AcquireWriterLock(LockTimeout);
				try
				{
					var key = message.CacheKey;

					var valid = true;
					// A result that reports itself invalid is not cached, and the previous entry
					// for the key stays as it was.
					if (message is ICachableResult mcr)
					{
						valid = mcr.IsValidResult;
					}

					if (valid)
					{
						if (_cache.ContainsKey(key))
						{
							_cache[key] = new MessageCached(message);
							_logger.Info(message.GetFormattedMsgLogHeader() + " Updated in the cache");
						}
						else
						{
							_cache.Add(key, new MessageCached(message));
							_logger.Info(message.GetFormattedMsgLogHeader() + " Added to the cache");
						}
					}

					// Suppression de la requete engendrée : une seule instance pour les demandeurs simultanés
					if (_asks.ContainsKey(key))
					{
						_asks.Remove(key);
					}
				}
				finally
				{
					rwl.ReleaseWriterLock();
				}
			}
			catch (Exception e)
			{
				_logger.Error("SetMessage to the cache: " + e.Message);
			}
		}

		public bool TryGetMessage(string msgKey, out IMessage message)
		{
			var found = false;
			message = null;
			try
			{
				//Si une demande est déjà engendrée, on attend la réponse
				var waiting = IsMessageAsked(msgKey);
				var beginWait = DateTime.UtcNow;
				while (waiting)
				{
					Thread.Sleep(100);
					var durationWait = DateTime.UtcNow.Subtract(beginWait);
					// Polls every 100 ms. The bound is 185000 ms (AskTimeout plus 5 s), just past
					// the point where the recycle timer should have dropped a stale ask.
					waiting = IsMessageAsked(msgKey) && (durationWait.TotalMilliseconds < AskTimeout + 5000);
				}
				
				rwl.AcquireReaderLock(LockTimeout);
				try 
				{
					found = _cache.TryGetValue(msgKey, out var value);
					if (found)
					{
						value.IncrementCall();
						message = value.Msg;
					}
				}
				finally
				{
					rwl.ReleaseReaderLock();
				}

				// Only the first caller to miss records the ask; its timestamp is not refreshed by
				// later misses.
				if (!found)
				{
					// .. si pas trouvé : on signal que la requete sera engendrée pour eviter l'effet
					// d'un "cache stampede" : https://en.wikipedia.org/wiki/Cache_stampede
					rwl.AcquireWriterLock(LockTimeout);
					try
					{
						if (!_asks.ContainsKey(msgKey))
						{
							_asks.Add(msgKey, DateTime.UtcNow);
						}
					}
					finally
					{
						rwl.ReleaseWriterLock();
					}
				}
			}
			catch (Exception e)
			{
				_logger.Error("TryGetMessage from the cache: " + e.Message);
			}

			return found;
		}

		/// <summary>
		/// Removes every entry that lists any of the given contexts. Keys are gathered under the
		/// reader lock and removed afterwards under the writer lock, because the dictionary cannot
		/// change while it is being enumerated.
		/// </summary>
		public void ResetContexts(IEnumerable<string> resetContexts)
		{
			var msgToRemoved = new List<string>();

			rwl.AcquireReaderLock(LockTimeout);
			try {
				foreach (var item in _cache.Values)
				{
					if (item.Msg.CacheDataContexts != null)
					{
						foreach (var cacheContext in item.Msg.CacheDataContexts)
						{
							foreach (var resetContext in resetContexts)
							{
								if (cacheContext == resetContext)
								{
									msgToRemoved.Add(item.Msg.CacheKey);

									_logger.Info($"{item.Msg.GetFormattedMsgLogHeader()} Reseted in the cache - CallCount: {item.CallCount} - LifeTime: {item.LifeTime.ToString("0")} s");
								}
							}
						}
					}
				}
			}
			finally
			{
				rwl.ReleaseReaderLock();
			}

			rwl.AcquireWriterLock(LockTimeout);
			try
			{
				foreach (var key in msgToRemoved)
				{
					_cache.Remove(key);
				}
			}
			finally
			{
				rwl.ReleaseWriterLock();
			}
		}


		/// <summary>
		/// Removes every entry whose CacheDataContexts holds at least one item. A null or empty
		/// collection keeps the entry, and a key added more than once is harmless because removing
		/// an absent key does nothing.
		/// </summary>
		public void ResetFullContexts()
		{
			var msgToRemoved = new List<string>();

			rwl.AcquireReaderLock(LockTimeout);
			try
			{
				foreach (var item in _cache.Values)
				{
					if (item.Msg.CacheDataContexts != null)
					{
						foreach (var cacheContext in item.Msg.CacheDataContexts)
						{
							msgToRemoved.Add(item.Msg.CacheKey);

							_logger.Info($"{item.Msg.GetFormattedMsgLogHeader()} Reseted in the cache - CallCount: {item.CallCount} - LifeTime: {item.LifeTime.ToString("0")} s");
						}
					}
				}
			}
			finally
			{
				rwl.ReleaseReaderLock();
			}

			rwl.AcquireWriterLock(LockTimeout);
			try
			{
				foreach (var key in msgToRemoved)
				{
					_cache.Remove(key);
				}
			}
			finally
			{
				rwl.ReleaseWriterLock();
			}
		}
		
		/// <summary>
		/// Disposes this instance.
		/// </summary>
		/// <remarks>
		/// This method must be public per MS design guidlines.
		/// </remarks>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		/// <param name="disposing">
		/// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
		/// </param>
		/// <remarks>
		/// The virtual dispose method that allows classes inherithed from this one to
		/// dispose their resources too.
		/// </remarks>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					if (_recycleTimer != null)
					{
						_recycleTimer.Stop();
						_recycleTimer.Elapsed -= RecycleTimer_Elapsed;
						_recycleTimer.Dispose();
					}
				}

				_disposed = true;
			}
		}


		#endregion Public methods

		#region Private methods

		private bool IsMessageAsked(string msgKey)
		{
			var asked = false;
			rwl.AcquireReaderLock(LockTimeout);
			try
			{
				asked = _asks.ContainsKey(msgKey);
			}
			finally
			{
				rwl.ReleaseReaderLock();
			}
			return asked;
		}
		
		/// <summary>
		/// The timer is stopped while the pass runs so that two recycle passes never overlap, and
		/// it is started again afterwards.
		/// </summary>
		private void RecycleTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Arrête temporairement le recyclage
			_recycleTimer.Stop();

			// Recycle Cache
			RecycleCache();

			// Recycle Demandes d'envoi de msg
			RecycleAsks();

			// Redémarrage du recyclage
			_recycleTimer.Start();
		}

		private void RecycleCache()
		{
			var msgToRemoved = new List<string>();

			rwl.AcquireReaderLock(LockTimeout);
			try
			{
				foreach (var item in _cache.Values)
				{
					if (item.RemainingLife < 0)
					{
						msgToRemoved.Add(item.Msg.CacheKey);
						_logger.Info($"{item.Msg.GetFormattedMsgLogHeader()} Removed from cache - CallCount: {item.CallCount} - LifeTime: {item.LifeTime.ToString("0")} s");
					}
				}
			}
			finally
			{
				rwl.ReleaseReaderLock();
			}

			rwl.AcquireWriterLock(LockTimeout);
			try
			{
				foreach (var key in msgToRemoved)
				{
					_cache.Remove(key);
				}
			}
			finally
			{
				rwl.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Asks older than AskTimeout are removed, so the next miss on that key records a new ask.
		/// </summary>
		private void RecycleAsks()
		{
			var msgToRemoved = new List<string>();

			rwl.AcquireReaderLock(LockTimeout);
			try
			{
				foreach (var item in _asks)
				{
					var e = DateTime.UtcNow.Subtract(item.Value);
					if (e.TotalMilliseconds > AskTimeout)
					{
						msgToRemoved.Add(item.Key);
						_logger.Info("Ask timeout - Retry allow for message " + item.Key);
					}
				}
			}
			finally
			{
				rwl.ReleaseReaderLock();
			}

			rwl.AcquireWriterLock(LockTimeout);
			try
			{
				foreach (var key in msgToRemoved)
				{
					_asks.Remove(key);
				}
			}
			finally
			{
				rwl.ReleaseWriterLock();
			}
		}

		#endregion Private methods

		#region Class MessageCached

		/// <summary>
		/// One cache entry: the message, when it was stored, and how often and how recently it was
		/// read.
		/// </summary>
		internal class MessageCached
		{
			private int _callCount;
			private long _lastCallDateTicks;

			public MessageCached(IMessage msg)
			{
				Msg = msg;
				CacheDateUtc = DateTime.UtcNow;
			}

			public IMessage Msg { get; private set; }

			public int CallCount
			{
				get { return _callCount; }
			}

			public DateTime CacheDateUtc { get; private set; }

			public DateTime LastCallDateUtc
			{
				get { return new DateTime(_lastCallDateTicks); }
			}

			/// <summary>
			/// Retourne la durée de vie encore en cache
			/// </summary>
			public double RemainingLife
			{
				// Example: with CacheLifeTime 60, stored 50 s ago, remainingLife is 10. If the
				// last read was 5 s ago, offsetLife is 60*0.5-5 = 25, so 25 is returned. A read
				// therefore keeps an entry for at least 30 s, and -1 never expires.
				get
				{
					if (Msg.CacheLifeTime == -1)
					{
						return double.MaxValue;
					}

					// Calcule du temps de vie restant depuis le temps de vie maxi
					var currentTime = DateTime.UtcNow;
					var elapsed = currentTime.Subtract(CacheDateUtc);
					var remainingLife = Msg.CacheLifeTime - elapsed.TotalSeconds;

					// With no reads, the last-call ticks are still zero, so only the absolute
					// lifetime counts.
					if (CallCount == 0)
					{
						return remainingLife;
					}

					var callTime = DateTime.UtcNow.Subtract(LastCallDateUtc);
					var offsetLife = Msg.CacheLifeTime * CacheSlidingExtention - callTime.TotalSeconds;

					return Math.Max(remainingLife, offsetLife);
				}
			}

			public double LifeTime
			{
				get
				{
					return DateTime.UtcNow.Subtract(CacheDateUtc).TotalSeconds;
				}
			}

			/// <summary>
			/// Runs under the reader lock, so several threads can call it at once; Interlocked
			/// keeps the count exact.
			/// </summary>
			public void IncrementCall()
			{
				System.Threading.Interlocked.Increment(ref _callCount);
				_lastCallDateTicks = DateTime.UtcNow.Ticks;
			}
		}


		#endregion Class MessageCach
	}
}

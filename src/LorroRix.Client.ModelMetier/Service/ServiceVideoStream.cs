/*
 * Client-side video stream service: it asks the server over WCF to start or stop streams, report
 * status and service info, list recorded sequences and run audio analysis. It answers local
 * queries from the model's video stream sequence and media record managers. At construction it
 * subscribes to two MVP messages. After layouts load it requests service info; after a validated
 * remote connection with CamBoxEnabled, it stops the video stream server of a server model
 * registered in the MVP kernel. Sequence lookup finds the sequence that covers a UTC time, and
 * URLs are rewritten to the server host in Remote mode.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.Service;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.Client.ModelMetier.Service
{
    /// <summary>
    /// 
    /// </summary>
    public class ServiceVideoStream : Atom.Mvp.Service<LorroRixClientModel>, IServiceVideoStream
    {
        #region public  ---------------------------------------------------------------------------------------------------
        /// <summary>
        /// 
        /// </summary>
        public ServiceVideoStream()
                : base()
        {
            // Both subscriptions are delivered to OnMvpMsgreceived, which switches on the message
            // label.
            this.SubscribeMvpMsg(MvpLabelMsg.ConnectionRemotingValidated, MsgPriority.After);
            this.SubscribeMvpMsg(MvpLabelMsg.AllLayoutLoaded, MsgPriority.Normal);
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsVideoStreamRecordingAvailable
        {
            get
            {
                try
                {
                    Event e = this.Mdl.EventManager.GetValue(this.Mdl.SrvContextSelector.CurrentEventId);
                    // True only when the current event exists and has at least one AutoRecord
                    // stream. A failed lookup, or a null stream collection (Any on null throws),
                    // is caught, logged as a warning, and gives false.
                    if (e != null && e.VideoStreams.Any(vs => vs.AutoRecord))
                        return true;
                }
                catch (Exception ex)
                { this.Mdl.Logger.Warn(ex); }
                return false;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="message"></param>
        /// <param name="args"></param>
        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case MvpLabelMsg.AllLayoutLoaded:
                        this.AskGetVideoStreamServiceInfo();
                        break;

                    case MvpLabelMsg.ConnectionRemotingValidated:
                        // The server's video stream server is stopped only when CamBoxEnabled is
                        // set and a model is registered in the kernel under the server label. The
                        // null-conditional calls tolerate a resolved model that has no video
                        // stream service.
                        if (this.Mdl.ConfigServerManager.GetConfig().CamBoxEnabled)
                        {
                            if (Atom.Mvp.MvpKernel.GetInstance().Kernel.HasComponent(LorroRix.StaticData.ServerLabel.GetInstance().Model))
                            {
                                LorroRix.ModelMetier.LorroRixModel serverModel = Atom.Mvp.MvpKernel.GetInstance().Kernel.Resolve<LorroRix.ModelMetier.LorroRixModel>(LorroRix.StaticData.ServerLabel.GetInstance().Model);
                                serverModel?.SrvVideoStream?.StopServer();
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(ex);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="doStart"></param>
        /// <param name="stopOnlyNotCurrent"></param>
        public void AskStartStopAllVideoStream(bool doStart, bool stopOnlyNotCurrent = false)
        {
            try
            {
                Event e = this.Mdl.EventManager.GetValue(this.Mdl.SrvContextSelector.CurrentEventId);
                // With no current event, nothing is sent.
                if (e == null) return;

                // Only streams flagged AutoRecord are sent. The list is null if the event has no
                // stream collection.
                List<VideoStream> videoStreams = e.VideoStreams?.Where(vs => vs.AutoRecord)?.ToList();

                // Start sends the AutoRecord streams with doStopAll false. A stop with
                // stopOnlyNotCurrent sends the same list with doStopAll true. A plain stop sends a
                // null list with doStopAll true.
                if (doStart)
                {
                    this.Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgStartStopVideoStream(new WcfMsgStartStopVideoStream.Arguments(videoStreams, doStart: true, doStopAll: false)));
                }
                else
                {
                    if (stopOnlyNotCurrent)
                        this.Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgStartStopVideoStream(new WcfMsgStartStopVideoStream.Arguments(videoStreams, doStart: false, doStopAll: true)));
                    else
                        this.Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgStartStopVideoStream(new WcfMsgStartStopVideoStream.Arguments(null, doStart: false, doStopAll: true)));
                }
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Warn(e);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public void AskGetVideoStreamServiceInfo()
        {
            try
            {
                // Skipped when the client is not connected, so the AllLayoutLoaded trigger does
                // nothing before a connection exists.
                if (this.Mdl.SrvWcfClient.IsClientConnected)
                    this.Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetVideoStreamServiceInfo(null));
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Warn(e);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="videoStreams"></param>
        /// <param name="synchrone"></param>
        public void AskGetVideoStreamSequences(List<VideoStream> videoStreams, bool synchrone = false)
        {
            try
            {
                WcfMsgGetVideoStreamSequences wcfMsg = new WcfMsgGetVideoStreamSequences(new WcfMsgGetVideoStreamSequences.Arguments(videoStreams));
                // Posted by default; with synchrone set, the call blocks and the reply is
                // discarded.
                if (!synchrone)
                    this.Mdl.SrvWcfClient.SendWcfMsg(wcfMsg);
                else
                    this.Mdl.SrvWcfClient.SendWcfMsgSynchrone(wcfMsg);
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Warn(e);
            }
        }

        /// <summary>
        /// Renvoi le stream qui couvre la date passé en paramètre ou null...
        /// </summary>
        /// <param name="videoStreamId"></param>
        /// <param name="dateTimeUtc"></param>
        /// <param name="includeInfiniteEnd"></param>
        /// <param name="minStartDate"></param>
        /// <param name="maxStartDate"></param>
        /// <returns></returns>
        public VideoStreamSequence GetCurrentVideoStreamSequence(Guid videoStreamId, DateTime dateTimeUtc,
                                                                    bool includeInfiniteEnd, DateTime minStartDate, DateTime maxStartDate)
        {
            // Candidates are the stream's sequences whose StartTime lies within
            // minStartDate..maxStartDate, both ends included. The query is lazy and runs again for
            // each lookup below.
            IEnumerable<VideoStreamSequence> sequences = this.Mdl.VideoStreamSequenceManager.GetAllVideoStreamSequences()
                .Where(s => s.VideoStreamId == videoStreamId && s.StartTime >= minStartDate && s.StartTime <= maxStartDate);
            //En priorité les infini...
            VideoStreamSequence infinitStreamSequence = sequences.OrderByDescending(s => s.StartTime)
                                                        .FirstOrDefault(s => s.StartTime <= dateTimeUtc && s.IsInfiniteDuration && includeInfiniteEnd);
            // An open-ended sequence wins: the latest-starting infinite one that began at or
            // before the time, considered only when includeInfiniteEnd is true. Otherwise the
            // method takes the earliest-starting sequence whose inclusive Start–End range holds
            // the time. Example: with A 10:00–10:30 and an infinite B from 10:20, a time of 10:25
            // gives B when infinite ends are included and A when they are not.
            if (infinitStreamSequence != null)
                return infinitStreamSequence;
            else
                return sequences.OrderBy(s => s.StartTime)
                    .FirstOrDefault(s => s.StartTime <= dateTimeUtc && s.EndTime >= dateTimeUtc);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public IEnumerable<VideoStreamSequence> GetAllVideoStreamSequences()
        {
            return this.Mdl.VideoStreamSequenceManager.GetAllVideoStreamSequences();
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sequence"></param>
        /// <returns></returns>
        public string GetSequenceUrl(VideoStreamSequence sequence)
        {
            if (sequence?.Url != null && this.Mdl.SrvWcfClient.ConnectionMode == Client.StaticData.EConnectionMode.Remote)
            {// capture mode local urlServer = 127.0.0.1 => deviens l'adresse du serveur
                return sequence.Url.Replace("127.0.0.1", "http://" + this.Mdl.SrvWcfClient.GetServerHostName() + ":8081");
            }
            return sequence?.Url;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="videoStreamId"></param>
        /// <returns></returns>
        public bool HasVideoStreamSequence(Guid videoStreamId)
        {
            // Checks only the sequences cached in the model; no server call is made.
            return !this.Mdl.VideoStreamSequenceManager.GetAllVideoStreamSequences().Where(s => s.VideoStreamId == videoStreamId).IsNullOrEmpty();
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sequences"></param>
        /// <param name="synchrone"></param>
        private string _lastAnalysisError;

        /// <summary>
        /// Starts the audio analysis of the sequences known for the stream: NotAvailable when none
        /// is known, Error when the server refuses (AnalyzeCheckStatus then tells why).
        /// </summary>
        public VideoStreamErrors AskStartAudioStreamAnalysis(Guid videoStreamId)
        {
            // An empty list returns NotAvailable before any send and leaves the previous
            // _lastAnalysisError in place for AnalyzeCheckStatus.
            var sequences = this.Mdl.VideoStreamSequenceManager.GetAllVideoStreamSequences().Where(s => s.VideoStreamId == videoStreamId).ToList();
            if (sequences.Count == 0)
                return VideoStreamErrors.NotAvailable;
            try
            {
                var res = this.Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgStartAudioStreamAnalysis(new WcfMsgStartAudioStreamAnalysis.Arguments(sequences)));
                // A failed send records a fixed text. Otherwise the server's ErrorMsg is stored,
                // and a null or empty value counts as success, as does a reply of another type.
                _lastAnalysisError = !res.SendMsgSuccess ? "The server did not answer." : (res.ResultMessage as WcfMsgStartAudioStreamAnalysis)?.Result?.ErrorMsg;
            }
            catch (Exception e)
            {
                // The exception is not logged here; its message becomes the status text.
                _lastAnalysisError = e.Message;
            }
            // Any non-empty text maps to Error, so AnalyzeCheckStatus returns the reason.
            return string.IsNullOrEmpty(_lastAnalysisError) ? VideoStreamErrors.None : VideoStreamErrors.Error;
        }

        /// <summary>Why the last analysis could not start.</summary>
        public string AnalyzeCheckStatus() => _lastAnalysisError;

        /// <summary>
        /// Posts the message, or blocks when synchrone is set, and ignores any reply. Unlike the
        /// Guid overload, it does not check the list and records no status.
        /// </summary>
        public void AskStartAudioStreamAnalysis(List<VideoStreamSequence> sequences, bool synchrone = false)
        {
            try
            {
                WcfMsgStartAudioStreamAnalysis wcfMsg = new WcfMsgStartAudioStreamAnalysis(new WcfMsgStartAudioStreamAnalysis.Arguments(sequences));
                if (!synchrone)
                    this.Mdl.SrvWcfClient.SendWcfMsg(wcfMsg);
                else
                    this.Mdl.SrvWcfClient.SendWcfMsgSynchrone(wcfMsg);
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Warn(e);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="recordId"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public Tuple<string, double> GetMediaRecordUrlAndTime(long recordId, DateTime time)
        {
            MediaRecordInfo mediaRecordInfo = this.Mdl.MediaRecordInfoManager.GetMediaRecordInfo(recordId);
            if (mediaRecordInfo != null)
            {
                // Uses the record's StreamId with infinite sequences allowed and an unbounded
                // start window, and goes through Mdl.SrvVideoStream rather than this instance.
                VideoStreamSequence sequence = this.Mdl.SrvVideoStream.GetCurrentVideoStreamSequence(mediaRecordInfo.StreamId, time,
                                                                        true, DateTime.MinValue, DateTime.MaxValue);
                // The double is the offset into the sequence in milliseconds; for example, a start
                // of 12:00:00 and a time of 12:01:30.5 give 90500. Returns null when the record or
                // a covering sequence is missing.
                if (sequence != null)
                    return new Tuple<string, double>(GetSequenceUrl(sequence), (time - sequence.StartTime).TotalMilliseconds);
            }
            return null;
        }
        /// <summary>
        /// 
        /// </summary>
        public void AskRestartServer()
        {
            try
            {
                WcfMsgRestartMediaRecordServer wcfMsg = new WcfMsgRestartMediaRecordServer();
                // Posted without waiting; no reply is handled here.
                this.Mdl.SrvWcfClient.SendWcfMsg(wcfMsg);
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Warn(e);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="streamIds"></param>
        /// <param name="synchrone"></param>
        public void AskGetVideoStreamStatus(IEnumerable<Guid> streamIds, bool synchrone = false)
        {
            try
            {
                // Stream ids are passed on unchecked, and a synchronous reply is discarded.
                WcfMsgGetVideoStreamStatus wcfMsg = new WcfMsgGetVideoStreamStatus(new WcfMsgGetVideoStreamStatus.Arguments(streamIds));
                if (!synchrone)
                    this.Mdl.SrvWcfClient.SendWcfMsg(wcfMsg);
                else
                    this.Mdl.SrvWcfClient.SendWcfMsgSynchrone(wcfMsg);
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Warn(e);
            }
        }
        #endregion public  ------------------------------------------------------------------------------------------------

    }






}

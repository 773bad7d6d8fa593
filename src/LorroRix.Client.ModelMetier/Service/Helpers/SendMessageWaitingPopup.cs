/*
 * Shows a waiting splash for outgoing messages that ask for one, and closes it when the matching
 * reply arrives or after a 60-second timeout. SendMessage opens the splash and starts the shared
 * timer; MessageDone or the timer's Elapsed handler stops the timer and sends a close message, the
 * timeout using Guid.Empty in place of a message id.
 */
using System;
using System.Timers;
using Timer = System.Timers.Timer;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.Service.Helpers
{
    public class SendMessageWaitingPopup: IDisposable
    {
        /// <summary>
        /// The static interval is initialized when the type loads, before this instance initializer
        /// runs, so the timer gets 60000 ms even though that field is declared below.
        /// </summary>
        private readonly Timer mWaitingTimer = new Timer(m_WaithingTimerInterval);

        private static readonly int m_WaithingTimerInterval = 60000;
        private readonly MvpObject mMvpObject;
        private bool disposed;

        public SendMessageWaitingPopup( MvpObject service)
        {
            mMvpObject = service;
            mWaitingTimer.Elapsed += MWaitingTimer_Elapsed;
        }

        /// <summary>
        /// Runs on a thread-pool thread; stopping first keeps the auto-reset timer from firing
        /// again.
        /// </summary>
        private void MWaitingTimer_Elapsed(object e, ElapsedEventArgs args)
        {
            mWaitingTimer.Stop();
            mWaitingTimer.Interval = m_WaithingTimerInterval;
            // close popup with guid.empty
            mMvpObject.SendMvpMsg("MessagePopupCloseDisplay", Guid.Empty);
        }

        public void SendMessage(IMessagesLorroRix msg)
        {
            if (msg.IsNeedWaitingDialog)
            {
                // Nothing is shown or timed when the waiting view is not registered, so
                // MessageDone may still send a close for a popup that was never opened.
                if (mMvpObject.ViewManager.Exist("ViewMessageWaitingDialog"))
                {
                    mMvpObject.ViewManager.ShowSplash("WinMessageWaitingDialog");
                    mWaitingTimer.Start();

                    mMvpObject.SendMvpMsg("MessagePopupDisplay", msg.MsgId);

                    mMvpObject.SendMvpMsg("MessagePopupText", msg.Name);
                }
            }
        }

        public void MessageDone(object sender, MessageEventArgs e)
        {
            if (e.Message != null && e.Message is IMessagesLorroRix intmsg)
            {
                if (intmsg.IsNeedWaitingDialog)
                {
                    mMvpObject.SendMvpMsg("MessagePopupCloseDisplay", intmsg.MsgId);

                    mWaitingTimer.Stop();
                    mWaitingTimer.Interval = m_WaithingTimerInterval;
                }
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (mWaitingTimer != null)
                    {
                        mWaitingTimer.Stop();
                        mWaitingTimer.Elapsed -= MWaitingTimer_Elapsed;
                        mWaitingTimer.Dispose();
                    }
                }
                disposed = true;
            }
        }
    }
}

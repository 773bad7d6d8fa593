/*
 * Polls a shared GPS location manager once per second while GPS is enabled in configuration. Each
 * usable averaged fix goes to local MVP subscribers, and a position goes to the server as a WCF
 * message. EnableReceiver reads the configuration flag, starts or stops both the timer and the
 * GpsLocationManager singleton, and broadcasts the GPS state. A ConfigurationChanged message stops
 * both, so EnableReceiver must run again to resume. Dispose detaches and releases the timer.
 */
using System;
using System.Timers;
using Atom.Core;
using Atom.IO.Gps;
using Atom.Mvp;
using LorroRix.Client.IService.Service;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceGpsLivePosition : Service<LorroRixClientModel>, IServiceGpsLivePosition
    {
        private readonly System.Timers.Timer mGpsCheckTimer;
        private bool mIsDisposed;

        public ServiceGpsLivePosition()
        {
            mGpsCheckTimer = new System.Timers.Timer();
            mGpsCheckTimer.Elapsed += mGpsCheckTimer_Elapsed;
            // One check every 1000 ms; the timer stays disabled until EnableReceiver turns it on.
            mGpsCheckTimer.Interval = 1000;
            SubscribeMvpMsg(MvpMsgType.ConfigurationChanged, MsgPriority.After);
        }

        /// <summary>
        /// Only ConfigurationChanged is acted on: polling and the GPS manager both stop, and any
        /// exception is logged as a warning rather than rethrown.
        /// </summary>
        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                if (message == MvpMsgType.ConfigurationChanged)
                {
                    if (mGpsCheckTimer != null)
                    {
                        mGpsCheckTimer.Enabled = false;
                    }
                    GpsLocationManager.Instance.Stop();
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ": OnMvpMsgreceived: Exception: " + ex.Message);
            }
        }

        public void EnableReceiver()
        {
            try
            {
                bool gpsActive = Mdl.SrvClientConfig.ConfigMng.IsGpsActive;

                if (gpsActive)
                {
                    if (mGpsCheckTimer != null)
                    {
                        mGpsCheckTimer.Enabled = true;
                    }
                    GpsLocationManager.Instance.Start();
                }
                else
                {
                    if (mGpsCheckTimer != null)
                    {
                        mGpsCheckTimer.Enabled = false;
                    }
                    GpsLocationManager.Instance.Stop();
                }

                // Broadcasts the configuration flag itself, not whether the manager actually
                // started.
                SendMvpMsg(MvpMsgType.GpsActive, gpsActive);
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ": EnableReceiver: Exception: " + ex.ToString());
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The mIsDisposed flag makes repeat calls no-ops. The Elapsed handler is unhooked before
        /// disposal so no later tick reaches it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!mIsDisposed)
            {
                if (disposing)
                {
                    if (mGpsCheckTimer != null)
                    {
                        mGpsCheckTimer.Stop();
                        mGpsCheckTimer.Elapsed -= mGpsCheckTimer_Elapsed;
                        mGpsCheckTimer.Dispose();
                    }
                }
                mIsDisposed = true;
            }
        }

        private void mGpsCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (Mdl.ConfigMng.IsGpsActive == false)
                {
                    return;
                }
                // Disabled while the body runs so a slow WCF send does not let further ticks pile
                // up and run it concurrently.
                mGpsCheckTimer.Enabled = false;

                // A zero average on either axis counts as no fix. For example, latitude 45.2 with
                // longitude 0 takes the else branch and sends (0, 0).
                if (GpsLocationManager.Instance.IsEnabled
                    && GpsLocationManager.Instance.AverageLatitude != 0
                    && GpsLocationManager.Instance.AverageLongitude != 0)
                {
                    CoordonneeGps lastKnownPosition = new CoordonneeGps
                        {
                            Latitude = GpsLocationManager.Instance.AverageLatitude,
                            Longitude = GpsLocationManager.Instance.AverageLongitude,
                        };

                    MvpMsgManager.Instance.Send(MvpMsgType.GpsLivePositionUpdated, lastKnownPosition);

                    // The server gets the manager's Latitude and Longitude, while local
                    // subscribers got the averaged values above.
                    var msgGpsPos = new WcfMsgSetGpsLivePosition(new WcfMsgSetGpsLivePosition.Arguments(GpsLocationManager.Instance.Latitude, GpsLocationManager.Instance.Longitude));
                    Mdl.SrvWcfClient.SendWcfMsg(msgGpsPos);
                }
                else
                {
                    // (0, 0) tells the server there is no position, either because the manager is
                    // disabled or because it has no averaged fix yet.
                    var nogpsActive = new WcfMsgSetGpsLivePosition(new WcfMsgSetGpsLivePosition.Arguments(0, 0));
                    Mdl.SrvWcfClient.SendWcfMsg(nogpsActive);
                }

                // Here the reported state is the manager's IsEnabled, unlike EnableReceiver, which
                // reports the configuration flag.
                SendMvpMsg(MvpMsgType.GpsActive, GpsLocationManager.Instance.IsEnabled);
                mGpsCheckTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ": mGpsCheckTimer_Elapsed: Exception: " + ex.ToString());
                // Re-enabling a disposed timer is skipped, so polling resumes after a failure only
                // while the service is alive.
                if (!mIsDisposed)
                {
                    mGpsCheckTimer.Enabled = true;
                }
            }
        }
    }
}

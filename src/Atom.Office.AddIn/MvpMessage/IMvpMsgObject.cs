/*
 * Contract for objects that receive and send named messages through the message manager.
 */
namespace Atom.Office.AddIn.MvpMessage
{
    public interface IMvpMsgObject
    {
        void OnMvpMsgreceived(string message, object args);
        void SendMvpMsg(string message, object args);
    }
}

/*
 * Holds one message for replay: its timestamp, a message code, the message object and, from the
 * second constructor, the raw text it came from.
 */
namespace LorroRix.IService.DataStream
{
    public class RawReplayerMessage
    {
        /// <summary>
        /// Leaves RawData null; the longer constructor is the only one that sets it.
        /// </summary>
        public RawReplayerMessage(System.DateTime messageDateTime, string msgCode, object msg)
        {
            this.MessageDateTime = messageDateTime;
            this.MessageCode = msgCode;
            this.Message = msg;
        }
        public RawReplayerMessage(System.DateTime messageDateTime, string msgCode, object msg, string rawData)
        {
            this.MessageDateTime = messageDateTime;
            this.MessageCode = msgCode;
            this.Message = msg;
            this.RawData = rawData;
        }

        public System.DateTime MessageDateTime { get; }
        public string MessageCode { get; }
        /// <summary>
        /// Message is the only property that can be replaced after construction.
        /// </summary>
        public object Message { get; set; }
        public string RawData { get; }
    }
}

/*
 * Message value whose RawMessage frames type, identifier and JSON, space-separated, after a 0x0F
 * char and ending in a carriage return.
 */
using System;

namespace LorroRix.DataStream.Impl.TslTimingOfficial
{
    public struct TslMessage
    {
        public string MsgType { get; set; }
        public string MsgIdentifier { get; set; }
        public string Json { get; set; }

        public string RawMessage
        {
            get { return $"{(Char)0x0f}{MsgType} {MsgIdentifier} {Json}\r"; }
        }
    }
}

using System.Runtime.Serialization;

namespace Atom.Core
{
    /// <summary>
    /// An id with its text, as carried in the messages.
    /// </summary>
    [DataContract]
    public class CoupleGuidText
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Order = 2)]
        public string Text { get; set; }
    }
}

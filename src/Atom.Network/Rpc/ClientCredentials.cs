using System;
using System.Runtime.Serialization;

namespace Atom.Network.Rpc
{
    /// <summary>
    /// Identity a client sends with its login and with each message.
    /// </summary>
    [DataContract]
    public class ClientCredentials
    {
        [DataMember(Order = 1)]
        public Guid IdClient { get; set; }

        [DataMember(Order = 2)]
        public string TypeClient { get; set; }

        [DataMember(Order = 3)]
        public string VersionClient { get; set; }

        [DataMember(Order = 4)]
        public string UserLogin { get; set; }

        [DataMember(Order = 5)]
        public string UserPassword { get; set; }

        [DataMember(Order = 6)]
        public bool IsWindowsAuthentication { get; set; }

        /// <summary>
        /// Hash of the Windows account (domain\user) for a Windows login.
        /// </summary>
        [DataMember(Order = 7)]
        public string WindowsUser { get; set; }

        /// <summary>
        /// Hash of the Windows account's SID for a Windows login.
        /// </summary>
        [DataMember(Order = 8)]
        public string Sid { get; set; }

        [DataMember(Order = 9)]
        public string UserName { get; set; }

        [DataMember(Order = 10)]
        public string HostName { get; set; }
    }
}

/*
 * Holds connection settings as an XML-serializable object: a list of server addresses, the last
 * used address and port, and a connection mode. The root element is named
 * RemotingConnectionConfig, so stored files depend on that element name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using LorroRix.Client.StaticData;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    [XmlRoot(ElementName = "RemotingConnectionConfig")]
    [System.Serializable]
    public class ConnectionConfig
    {
        private List<string> _listServerAddress;
        private string _lastServerAdress = string.Empty;
        /// <summary>
        /// Port 5598 applies to new instances and stays when loaded XML has no port element.
        /// </summary>
        private int _lastServerPort = 5598;
        private EConnectionMode _connectionMode;

        /// <summary>
        /// The list is created here, so a new instance starts with an empty list rather than null.
        /// </summary>
        public ConnectionConfig() => _listServerAddress = new List<string>();

        public List<string> ListServerAddress
        {
            get => _listServerAddress;
            set => _listServerAddress = value;
        }

        public string LastServerAdress
        {
            get => _lastServerAdress;
            set => _lastServerAdress = value;
        }

        public int LastServerPort
        {
            get => _lastServerPort;
            set => _lastServerPort = value;
        }

        public EConnectionMode ConnectionMode
        {
            get => _connectionMode;
            set => _connectionMode = value;
        }
    }
}

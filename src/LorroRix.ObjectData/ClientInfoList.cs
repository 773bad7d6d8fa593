using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace LorroRix.ObjectData
{
    /// <summary>
    /// ClientInfo List
    /// </summary>
    [CollectionDataContract]
    public class ClientInfoList : Collection<LorroRixClientInfo>, ICloneable
    {
        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public object Clone()
        {
            // This is a deep copy: each client info is cloned, so changing the new list or its
            // items leaves this list untouched.
            ClientInfoList oNewClientsInfoList = new ClientInfoList();

            foreach (LorroRixClientInfo oClientInfo in this)
            {
                // The cast throws InvalidCastException if an item's Clone returns anything other
                // than a LorroRixClientInfo. Item order is kept.
                oNewClientsInfoList.Add((LorroRixClientInfo)oClientInfo.Clone());
            }

            return oNewClientsInfoList;
        }

        #endregion ICloneable Members
    }
}

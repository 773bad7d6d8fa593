/*
 * Extends the library call item with a SessionId, serialized after the base members as member 7.
 * Clone builds a full copy through a private copy constructor.
 */
using Atom.Office.AddIn.DataManager;
using System.Runtime.Serialization;

namespace LorroRix.Addin
{
    [DataContract]
    public class LorroRixCallItem : CallItem, System.ICloneable
    {
        /// <summary>
        /// 新增此方法方便 JsonConvert.DeserializeObject
        /// </summary>
        public LorroRixCallItem()
        {
        }

        private LorroRixCallItem(CallItem ci)
        {
            this.MenuId = ci.MenuId;
            this.WorkbookId = ci.WorkbookId;
            this.WorksheetId = ci.WorksheetId;
            this.AutoUpdateEnabled = ci.AutoUpdateEnabled;
            this.JsonParameters = ci.JsonParameters;
            this.ItemId = ci.ItemId;
        }

        [DataMember(Order = 7)]
        public long SessionId { get; set; }

        public override object Clone()
        {
            // base.Clone supplies the inherited fields, which the private constructor copies one
            // by one. SessionId is set separately because it exists only on this subclass.
            return new LorroRixCallItem(base.Clone() as CallItem)
            {
                SessionId = this.SessionId,
            };
        }
    }
}

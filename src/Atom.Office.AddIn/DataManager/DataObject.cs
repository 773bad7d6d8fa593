/*
 * Holds call items per workbook, each tying a menu id to an item on a worksheet with JSON
 * parameters and an auto-update flag. The manager is a dictionary keyed by workbook id whose lists
 * its methods read and change under one private lock. Its lookup methods return clones, so callers
 * never hold references to stored items. AddOrReplace stores a clone, while Restore swaps a
 * workbook's whole list for the items of a serializable snapshot of the kind CallItems produces.
 * Worksheet ids are matched ignoring case in the lookups, while Delete, DeleteByWorksheetId and
 * the item-id test in GetCallItemsByIds compare exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Atom.Office.AddIn.DataManager
{
    /// <summary>
    /// The DataMember orders 1 to 6 fix the element sequence in the serialized form.
    /// </summary>
    [DataContract]
    public class CallItem : ICloneable
    {
        [DataMember(Order=1)]  public string MenuId { get; set; }
        [DataMember(Order=2)]  public string ItemId { get; set; }
        [DataMember(Order=3)]  public string WorksheetId { get; set; }
        /// <summary>
        /// Raw JSON that AutoUpdateObject deserializes into its parameter type when the item is
        /// updated.
        /// </summary>
        [DataMember(Order=4)]  public string JsonParameters { get; set; }
        /// <summary>
        /// Only items with this set are returned by GetAllItemWithAutoUpdate and so picked up by
        /// the timed update.
        /// </summary>
        [DataMember(Order=5)]  public bool AutoUpdateEnabled { get; set; }
        [DataMember(Order=6)]  public string WorkbookId { get; set; }

        /// <summary>
        /// Yields "ID" followed by 17 digits of UTC time down to milliseconds, so two calls in the
        /// same millisecond return the same string.
        /// </summary>
        public static string CreateUniqueId()
        {
            return "ID" + DateTime.UtcNow.ToString("yyyyMMddHHmmssfff");
        }

        /// <summary>
        /// Copies all six properties; as they are strings and a bool, the copy shares no mutable
        /// state with the source.
        /// </summary>
        public virtual object Clone()
        {
            return new CallItem
            {
                MenuId = this.MenuId,
                ItemId = this.ItemId,
                WorksheetId = this.WorksheetId,
                JsonParameters = this.JsonParameters,
                AutoUpdateEnabled = this.AutoUpdateEnabled,
                WorkbookId = this.WorkbookId
            };
        }
    }

    /// <summary>
    /// Maps each workbook id to its list of call items; each method below takes _lock before
    /// touching the lists.
    /// </summary>
    public class CallItemManager: Dictionary<string, List<CallItem>>
    {
        private object _lock = new object();

        public CallItemManager() : base()
        {
        }

        public SerializableCallItemManager CallItems(string workbookId)
        {
            lock (_lock)
            {
                // An unknown workbook yields an empty snapshot whose CallItems is null rather than
                // an empty array.
                TryGetValue(workbookId, out var callItems);
                if (callItems != null)
                {
                    return new SerializableCallItemManager
                    {
                        CallItems = callItems?.Select(x => x.Clone() as CallItem).ToArray()
                    };
                }
                return new SerializableCallItemManager();
            }
        }

        public CallItem GetCallItem(string workbookId, string worksheetId, string itemId)
        {
            // Any empty id returns null before the lock is taken; otherwise the first item
            // matching both ids, ignoring case, is returned as a clone.
            if (string.IsNullOrEmpty(workbookId) || string.IsNullOrEmpty(worksheetId) || string.IsNullOrEmpty(itemId))  return null;
            lock (_lock)
            {
                if ( TryGetValue(workbookId, out var menus) && menus != null )
                {
                    foreach (CallItem menu in menus)
                    {
                        if (menu?.ItemId != null && menu.ItemId.Equals(itemId, StringComparison.InvariantCultureIgnoreCase) &&
                            menu?.WorksheetId != null && menu.WorksheetId.Equals(worksheetId, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return menu.Clone() as CallItem;
                        }
                    }
                }
            }
            return null;
        }

        public IEnumerable<CallItem> GetCallItemByWorksheetId(string workbookId, string worksheetId)
        {
            // Empty ids return null, but an unknown workbook returns an empty list, so callers
            // must handle both.
            if (string.IsNullOrEmpty(workbookId) || string.IsNullOrEmpty(worksheetId))  return null;
            lock (_lock)
            {
                var resList = new List<CallItem>();
                if (TryGetValue(workbookId, out var menus) && menus != null)
                {
                    foreach (CallItem menu in menus)
                    {
                        if (menu.WorksheetId != null && menu.WorksheetId.Equals(worksheetId, StringComparison.InvariantCultureIgnoreCase))
                        {
                            resList.Add(menu.Clone() as CallItem);
                        }
                    }
                }
                return resList;
            }
        }

        public IEnumerable<CallItem> GetAllItemWithAutoUpdate()
        {
            var resList = new List<CallItem>();
            lock (_lock)
            {
                // Walks every workbook; results come out grouped by workbook in dictionary
                // enumeration order.
                foreach ( List<CallItem> menus in Values)
                {
                    if (menus == null || menus.Count == 0) continue;
                    foreach (var item in menus)
                    {
                        if (item.AutoUpdateEnabled)  
                        {
                            resList.Add(item.Clone() as CallItem);
                        }
                    }
                }
            }
            return resList;
        }

        public IEnumerable<CallItem> GetCallItemsByIds(string workbookId, string worksheetId, IEnumerable<string> itemIds)
        {
            // Any empty id, or a null or empty id list, returns null instead of an empty list.
            if (string.IsNullOrEmpty(workbookId) || string.IsNullOrEmpty(worksheetId) ||
                itemIds == null || itemIds?.Count() == 0) return null;
            var resList = new List<CallItem>();
            lock (_lock)
            {
                if (TryGetValue(workbookId, out var menus) && menus != null)
                {
                    foreach (CallItem menu in menus)
                    {
                        // The worksheet id matches ignoring case, but item ids must match exactly,
                        // since Contains uses default string equality.
                        if (menu?.WorksheetId != null && menu.WorksheetId.Equals(worksheetId, StringComparison.InvariantCultureIgnoreCase) && 
                            menu?.ItemId != null && itemIds.Contains(menu.ItemId))
                        {
                            resList.Add(menu.Clone() as CallItem);
                        }
                    }
                }
            }
            return resList;
        }

        public void Restore(string workbookId, SerializableCallItemManager data, bool forceRestore = false)
        {
            if (string.IsNullOrEmpty(workbookId)) return;
            // A null snapshot or a null item array leaves the workbook's existing list in place.
            if (data?.CallItems != null)
            {
                lock(_lock)
                {
                    // The new list holds the snapshot's own item objects, not clones, so later
                    // changes to those objects show up in the manager.
                    Remove(workbookId);
                    this[workbookId] = new List<CallItem>(data.CallItems);
                }
            }
        }

        public void Delete(string workbookId, CallItem ci)
        {
            if (string.IsNullOrEmpty(workbookId) || ci?.ItemId == null) return;
            lock (_lock)
            {
                if (TryGetValue(workbookId, out var menus) && menus != null)
                {
                    // Scans from the end and removes only the last item whose ItemId equals
                    // ci.ItemId exactly, whatever its worksheet.
                    for (int i = menus.Count - 1; i >= 0; i--)
                    {
                        if (ci.ItemId == menus[i].ItemId)
                        {
                            menus.Remove(menus[i]);
                            return;
                        }
                    }
                }
            }
        }

        public void DeleteByWorksheetId(string workbookId, string worksheetId)
        {
            if (string.IsNullOrEmpty(workbookId) || string.IsNullOrEmpty(worksheetId)) return;
            lock (_lock)
            {
                if (TryGetValue(workbookId, out var menus) && menus != null)
                {
                    // Walking from the end means removing item i never shifts the unvisited items
                    // at lower indexes, so every match is removed.
                    for (int i = menus.Count - 1; i >= 0; i--)
                    {
                        var item = menus[i];
                        if (worksheetId == item?.WorksheetId)
                        {
                            menus.Remove(item);
                        }
                    }
                }
            }
        }
        
        public void AddOrReplace(string workbookId, CallItem call)
        {
            if (string.IsNullOrEmpty(workbookId) || call == null) return;
            lock (_lock)
            {
            // A new workbook gets an empty list; an existing one first loses the item with the
            // same item and worksheet ids, ignoring case, so repeated calls keep one item per
            // pair.
            if (!ContainsKey(workbookId) )
            {
                this[workbookId] = new List<CallItem>();
            }
            else
            {
                CallItem ci = null;
                if (TryGetValue(workbookId, out var menus) && menus != null)
                {
                    foreach (var item in menus)
                    {
                        if ( item?.ItemId != null && item.ItemId.Equals(call.ItemId, StringComparison.InvariantCultureIgnoreCase)  &&
                             item?.WorksheetId != null && item.WorksheetId.Equals(call.WorksheetId, StringComparison.InvariantCultureIgnoreCase) )
                        {
                            ci = item;
                            break;
                        }
                    }
                }
                //remove if worksheetGuid and menuId are the same
                if (ci != null) this[workbookId].Remove(ci);
            }

            // A clone is stored, so later changes to the caller's object do not reach the manager.
            this[workbookId].Add(call.Clone() as CallItem);
            }
        }
    }

    /// <summary>
    /// Carries one workbook's items through DataContract serialization, as produced by CallItems
    /// and consumed by Restore.
    /// </summary>
    [DataContract]
    public class SerializableCallItemManager
    {
        [DataMember(Order=1)]
        public CallItem[] CallItems { get; set; }
    }

}

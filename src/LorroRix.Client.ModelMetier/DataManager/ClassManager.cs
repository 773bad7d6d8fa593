/*
 * Stores classes in a two-level concurrent dictionary where each class sits under an event id, so
 * lookups and deletions can cover a whole event at once. Name lookups are limited to one event and
 * ignore case.
 */
using Atom.Mvp;

using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;

using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public class ClassManager : DataManagerHierarchicalConcurrentDictionnaryReadOnly<long, long, Class>,
                                IClassManager
    {
        public ClassManager()
            : base()
        {
        }

        public IEnumerable<Class> GetAllClassByEvent(long eventId) 
        {
            return this.GetValueByParent(eventId);
        }
        public Class GetClass(long id)
        {
            return this.GetValue(id);
        }
        public void SetClass(Class item)
        {
            if (item == null)
                return;

            this.AddValue(item.Id, item);
        }
        public void DeleteClass(long id)
        {
            this.DeleteValue(id);
        }

        public void DeleteClassByEvent(long eventId)
        {
            this.DeleteByParent(eventId);
        }

        /// <summary>
        /// A non-positive event id or a blank name returns null; when names repeat, the first match
        /// from the parent lookup wins.
        /// </summary>
        public Class GetClassByEventAndName(long eventId, string className)
        {
            if (eventId <= 0 || string.IsNullOrWhiteSpace(className))
                return null;

            var classes = this.GetValueByParent(eventId, (x) => x.Name.Equals(className, StringComparison.InvariantCultureIgnoreCase));
            return classes?.FirstOrDefault();
        }

        /// <summary>
        /// Returns null for invalid input, but an empty string when no class matches or its
        /// ShortName is null.
        /// </summary>
        public string GetClassShortName(string className, long eventId)
        {
            if (eventId <= 0 || string.IsNullOrWhiteSpace(className))
                return null;

            var classes = this.GetValueByParent(eventId, (x) => x.Name.Equals(className, StringComparison.InvariantCultureIgnoreCase));
            return classes?.FirstOrDefault()?.ShortName ?? string.Empty;
        }

        /// <summary>
        /// Uses the same checks, so it is false for blank names or non-positive event ids.
        /// </summary>
        public bool Exists(string className, long eventId)
        {
            return GetClassByEventAndName(eventId, className) is not null;
        }
    }
}

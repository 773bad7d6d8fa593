/*
 * Base class for updaters that deserialize a call item's JSON parameters into a typed object and
 * pass both to a subclass; a null item, or parameters that deserialize to null, are skipped
 * silently.
 */
using Newtonsoft.Json;
using Atom.Office.AddIn.DataManager;

namespace Atom.Office.AddIn.AutoUpdate
{
    public abstract class AutoUpdateObject<T>: IAutoUpdate where T: class
    {
        public void DoUpdate(CallItem callItem)
        {
            if (callItem == null) return;
            T parameters = JsonConvert.DeserializeObject<T>(callItem.JsonParameters);
            if (parameters == null) return;

            UpdateData(callItem, parameters);
        }

        protected abstract void UpdateData(CallItem callItem, T parameters);


    }
}

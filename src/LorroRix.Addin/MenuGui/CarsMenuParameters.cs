/*
 * Holds the fields a user picked for the cars menu plus an auto-update flag. Default seeds the
 * fields from CarWrapper's default property names, and Equals compares only the field lists.
 */
using System.Collections.Generic;
using System.Linq;
using LorroRix.Addin.ModelWrapper;

namespace LorroRix.Addin.MenuGui
{
    public class CarsMenuParameters
    {
        public CarsMenuParameters()
        {
            SelectedFields = new List<string>();
        }
        
        public static CarsMenuParameters Default
        {
            get
            {
                // Each read builds a new instance with its own list, so callers can change it
                // freely.
                return new CarsMenuParameters()
                {
                    SelectedFields = new List<string>((new CarWrapper()).DefaultPropertiesNames)
                };
            }
        }

        public List<string> SelectedFields { get; set; }   
        public bool AutoUpdateEnabled { get; set; }
        
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            var p = obj as CarsMenuParameters;
            if (p == null) return false;
            // Order is ignored: ["A","B"] equals ["B","A"] because the counts match and the
            // intersection has 2 items. AutoUpdateEnabled plays no part in the comparison.
            return (SelectedFields != null && p.SelectedFields != null && p.SelectedFields.Count == SelectedFields.Count
                 && SelectedFields.Intersect(p.SelectedFields).Count() == SelectedFields.Count);
        }

    }
}

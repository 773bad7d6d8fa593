/*
 * Holds the car number and the fields a user picked for the stints menu, plus an auto-update flag.
 * Default starts from StintWrapper's default property names and leaves the car number unset.
 */
using System.Collections.Generic;
using System.Linq;
using LorroRix.Addin.ModelWrapper;

namespace LorroRix.Addin.MenuGui
{
    public class StintsMenuParameters
    {
        public StintsMenuParameters()
        {
            SelectedFields = new List<string>();
        }

        public static StintsMenuParameters Default
        {
            get
            {
                // Each read builds a new instance with its own list and a null car number.
                return new StintsMenuParameters()
                {
                    SelectedFields = new List<string>((new StintWrapper()).DefaultPropertiesNames)
                };
            }
        }

        public string CarNumber { get; set; } 
        public List<string> SelectedFields { get; set; }
        public bool AutoUpdateEnabled { get; set; }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            var p = obj as StintsMenuParameters;
            if (p == null) return false;
            // Car numbers must match exactly, with null matching null. Field lists match when the
            // counts agree and every field of this list appears in the other, ignoring order;
            // AutoUpdateEnabled plays no part.
            return p.CarNumber == CarNumber && (SelectedFields != null && p.SelectedFields != null && p.SelectedFields.Count == SelectedFields.Count
                 && SelectedFields.Intersect(p.SelectedFields).Count() == SelectedFields.Count);
        }

    }
}

/*
 * Supplies the table column mapping for car gap rows: each entry pairs a column name with a flag
 * and a getter that reads the value from a CarGap. The eight race columns carry true and the two
 * id columns carry false.
 */
using Atom.Office.AddIn.Utils;
using LorroRix.Client.WebApiProxy;

namespace LorroRix.Addin.ModelWrapper;

public class CarGapWrapper: ModelWrapperBase<CarGap>
{
    protected override void BuildPropertiesMapping()
    {
        PropertiesMapping.Add("LapNumber", ( true, l => l.LapNumber ));
        PropertiesMapping.Add("CarNumber", (true, l => l.CarNumber));
        PropertiesMapping.Add("Category", (true, l => l.Category));
        PropertiesMapping.Add("DriverName", (true, l => l.DriverName));
        PropertiesMapping.Add("TeamName", (true, l => l.TeamName));
        PropertiesMapping.Add("Rank", (true, l => l.Rank));
        // A null becomes 0 before dividing, so a missing value shows as 0; for example 1500
        // becomes 1.5.
        PropertiesMapping.Add("Diff", (true, l => (l.Diff ?? 0) / 1000.0)); //diff gap as ms to s
        PropertiesMapping.Add("Gap", (true, l => (l.Gap ?? 0) / 1000.0)); //diff gap as ms to s

        PropertiesMapping.Add("CarId", (false, l => l.CarId));
        PropertiesMapping.Add("SessionId", (false, l => l.SessionId));

    }
}

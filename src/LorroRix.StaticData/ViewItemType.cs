/*
 * Kinds of view item, from text and numeric fields to models and selectors. They are numbered from
 * 1, so 0 names no member.
 */
namespace LorroRix.StaticData
{
    public enum ViewItemType
    {
        StringSingle = 1,
        StringMulti = 2,
        Timespan = 3,
        Numeric = 4,
        LinearModel = 5,
        CircularModel = 6,
        Combobox = 7,
        // A check box item.
        CHECKBOX = 8,
    }
}

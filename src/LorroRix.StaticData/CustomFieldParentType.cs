/*
 * Kind of object a custom field belongs to: event, car, session, car session or lap.
 */
namespace LorroRix.StaticData
{
    public enum CustomFieldParentType
    {
        Event = 0,
        Car = 1,
        Session = 2,
        CarSession = 3,
        Lap = 4,

    }
}

/*
 * Kind of session: practice, qualification or race. Not_Defined is 0.
 */
namespace LorroRix.StaticData
{
    public enum SessionType
    {
        Not_Defined = 0,
        Practice = 1,
        Qualification = 2,        
        Race = 3,

    }
}

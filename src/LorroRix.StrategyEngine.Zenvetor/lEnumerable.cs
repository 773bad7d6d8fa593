/*
 * Declares an empty generic class with no members in this namespace.
 */
namespace LorroRix.StrategyEngine.Zenvetor;

public class lEnumerable<T>
{

}

/*
 * Declares starting the strategy engine for a given instance type.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceStrategyEngine
{
    void StartStrategyEngine(StrategyEngineInstanceType strategyEngineInstanceType);
}

/*
 * Declares a contract for objects that run one parameterless action and return nothing.
 */
namespace LorroRix.Client.Presenter;

internal interface IExecutable
{
    void Execute();
}

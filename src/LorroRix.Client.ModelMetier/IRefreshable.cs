/*
 * Contract for any object that can be asked to refresh itself on demand.
 */
using LorroRix.ObjectData;

internal interface IRefreshable
{
    void Refresh();
}

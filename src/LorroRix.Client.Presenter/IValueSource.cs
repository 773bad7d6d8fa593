/*
 * Declares a contract that supplies an untyped value, reports whether it is ready, and releases
 * it.
 */
namespace LorroRix.Client.Presenter;

internal interface IValueSource
{
    object GetValue();
    bool IsReady();
    void Release();
}

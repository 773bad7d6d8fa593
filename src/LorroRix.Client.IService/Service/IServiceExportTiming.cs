/*
 * Declares an empty interface; it adds no members for callers to use.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceExportTiming
{
}

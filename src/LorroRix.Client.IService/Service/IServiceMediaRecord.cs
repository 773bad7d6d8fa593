/*
 * Declares a service contract for media records that has no members.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceMediaRecord
{
}

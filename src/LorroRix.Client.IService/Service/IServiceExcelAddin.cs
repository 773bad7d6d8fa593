/*
 * Declares one method returning the Excel add-in version as a string.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceExcelAddin
{
    string GetExcelAddinVersion();
}

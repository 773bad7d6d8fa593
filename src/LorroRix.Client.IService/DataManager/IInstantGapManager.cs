/*
 * Declares per-car InstantGapResult storage whose getter may return null.
 */
namespace LorroRix.Client.IService.DataManager;

public interface IInstantGapManager
{
    void Clear();
    InstantGapResult? GetInstantGap(long carId);
    void SetInstantGap(InstantGapResult item);
}

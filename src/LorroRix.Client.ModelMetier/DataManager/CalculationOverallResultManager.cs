/*
 * Holds one overall calculation result behind a single lock, so reading, replacing and clearing it
 * never interleave. A stored result is first marked read-only by this manager. A null argument is
 * ignored and leaves the earlier result in place.
 */
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.StaticData;

namespace LorroRix.Client.ModelMetier.DataManager;

public class CalculationOverallResultManager : ICalculationOverallResultManager<CalculationResult>, Atom.Mvp.IReadOnlyDataManager
{
	private object m_SyncOverallLock = new object();
	private CalculationResult m_OverallCalculationResult;

	public CalculationOverallResultManager()
	{
	}

	public CalculationResult GetOverallCalculationResult()
	{
		lock (m_SyncOverallLock)
		{
			return m_OverallCalculationResult;
		}
	}

	public void SetOverallCalculationResult(CalculationResult item)
	{
		if (item != null)
		{
			lock (m_SyncOverallLock)
			{
				item.SetReadOnly(this);
				m_OverallCalculationResult = item;
			}
		}
	}

	public void DeleteCalculationResult()
	{
		lock (m_SyncOverallLock)
		{
			m_OverallCalculationResult = null;
		}
	}
}

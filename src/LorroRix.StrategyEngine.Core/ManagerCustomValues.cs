/*
 * Singleton registry of custom values keyed by a packed 64-bit key built from event, car, session,
 * lap and custom field ids. Lookups by id rebuild the same key and index the dictionary directly.
 * The name-based overloads resolve the field id and use the first stored event, and in one case
 * the first stored session, as context.
 */
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Core;

public class ManagerCustomValues : ManagerBase<ISeCustomValue>
{
	private ManagerCustomValues()
	{
	}

	private static ManagerCustomValues? _instance;

	public static ManagerCustomValues Instance
	{
		get
		{
			lock (ManagerBase<ISeCustomValue>.Padlock)
			{
				_instance ??= new ManagerCustomValues();
			}
			return _instance;
		}
	}

	public static ulong GenerateKey(long? eventId, long? carId, long? sessionId, long? lapNumber, long? customFieldId)
	{
		// Null parts become 0. The field takes bits 0-13, lap 14-25, session 26-37, car 38-52 and
		// event 53-63, so each part must stay below 16384, 4096, 4096, 32768 and 2048 respectively
		// or its bits mix with the next slot. Example: event 1, car 2, session 3, lap 4, field 5
		// gives 1<<53 | 2<<38 | 3<<26 | 4<<14 | 5.
		eventId = eventId ?? 0;
		carId = carId ?? 0;
		sessionId = sessionId ?? 0;
		lapNumber = lapNumber ?? 0;
		customFieldId = customFieldId ?? 0;
		return (ulong)(((eventId == null) ? null : (eventId << 53)) | carId.Value << 38 | sessionId.Value << 26 | lapNumber.Value << 14 | customFieldId.Value);
	}

	public IEnumerable<ISeCustomValue> GetValueByFieldId(long customFieldId)
	{
		List<ISeCustomValue> values = new();
		lock (ManagerBase<ISeCustomValue>.Padlock)
		{
			foreach (ISeCustomValue t in Items.Values)
			{
				if (t.CustomFieldId == customFieldId)
				{
					values.Add(t);
				}
			}
		}
		return values;
	}

	public long GetCustomValueId(ISeCustomValue? existingValue)
	{
		if (existingValue != null)
		{
			return GetCustomValueId(existingValue.CustomFieldId, existingValue.EventId, existingValue.CarId, existingValue.SessionId, existingValue.LapNumber);
		}
		return -1L;
	}

	public long GetCustomValueId(long? customFieldId, long? eventId, long? carId, long? sessionId, int? lapNumber)
	{
		long id = -1;
		ISeCustomValue? customValue = GetCustomValue(customFieldId, eventId, carId, sessionId, lapNumber);
		if (customValue is not null)
		{
			// Stays -1 when nothing is stored under the key.
			id = customValue.Id;
		}
		return id;
	}

	public ISeCustomValue? GetCustomValue(long? customFieldId, long? eventId, long? carId, long? sessionId, int? lapNumber)
	{
		ulong id = GenerateKey(eventId, carId, sessionId, lapNumber, customFieldId);
		return GetValue(id);
	}

	public ISeCustomValue? GetCustomValue(string customFieldName, long? carId, int? lapNumber = 0)
	{
		ISeCustomValue? result = null;
		long customFieldId = ManagerCustomFields.GetCustomFieldId(customFieldName);
		ISeEvent? evt = ManagerEvents.Instance.GetFirst();
		ISeSession? sess = ManagerSessions.Instance.GetFirst();
		long evtId = evt is not null ? evt.Id : 0;
		long sessId = sess is not null ? sess.Id : 0;
		// Needs a positive field id and a first event and first session with positive ids;
		// otherwise null is returned without a lookup.
		if (customFieldId > 0 && evtId > 0 && sessId > 0)
		{
			result = GetCustomValue(customFieldId, evtId, carId, sessId, lapNumber);
		}
		return result;
	}

	public ISeCustomValue? GetCustomValue(string customFieldName)
	{
		ISeCustomValue? result = null;
		long customFieldId = ManagerCustomFields.GetCustomFieldId(customFieldName);
		ISeEvent? evt = ManagerEvents.Instance.GetFirst();
		long evtId = evt is not null ? evt.Id : 0;
		if (customFieldId > 0 && evtId > 0)
		{
			// Car, session and lap are passed as null and packed as 0, so only values stored with
			// those parts at 0 are found.
			result = GetCustomValue(customFieldId, evtId, null, null, null);
		}
		return result;
	}

	protected override ulong GetId(ISeCustomValue value)
	{
		return GenerateKey(value.EventId, value.CarId, value.SessionId, value.LapNumber, value.CustomFieldId);
	}
}

/*
 * Holds custom fields in the registry shared by every ManagerBase<ISeCustomField>, keyed by Id,
 * behind a lazily created singleton. Name lookups search either a caller's list or a snapshot of
 * the registry, and GetCustomFieldId builds on GetCustomField.
 */
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Core;

public class ManagerCustomFields : ManagerBase<ISeCustomField>
{
	private ManagerCustomFields()
	{
	}

	private static ManagerCustomFields? _instance;

	public static ManagerCustomFields Instance
	{
		get
		{
			lock (ManagerBase<ISeCustomField>.Padlock)
			{
				// Creating under the base's Padlock ensures at most one instance.
				_instance ??= new ManagerCustomFields();
			}
			return _instance;
		}
	}

	/// <summary>
	/// With no list given, it searches a copy of the shared registry taken under Padlock.
	/// </summary>
	public static ISeCustomField? GetCustomField(string fieldName, IEnumerable<ISeCustomField>? fields = null)
	{
		ISeCustomField? field = null;
		if (fields == null)
		{
			lock (ManagerBase<ISeCustomField>.Padlock)
			{
				// Copying lets the name search run without holding the lock.
				fields = new List<ISeCustomField>(ManagerBase<ISeCustomField>.Items.Values);
			}
		}
		if (fields != null && fieldName != null)
		{
			foreach (ISeCustomField c in fields)
			{
				// The first match wins, compared ordinally and case-sensitively.
				if (c.Name == fieldName)
				{
					field = c;
					break;
				}
			}
		}
		return field;
	}

	/// <summary>
	/// Returns -1 when no field has that name.
	/// </summary>
	public static long GetCustomFieldId(string fieldName, IEnumerable<ISeCustomField>? fields = null)
	{
		long id = -1;
		ISeCustomField? customField = GetCustomField(fieldName, fields);
		if (customField is not null)
		{
			id = customField.Id;
		}
		return id;
	}

	protected override ulong GetId(ISeCustomField value)
	{
		return (ulong)value.Id;
	}
}

namespace LorroRix.DatabaseSqlite.Model;

/// <summary>
/// Base class for entity database wrapper classes that provides common functionality for conflict resolution.
/// Derived classes can override <see cref="PreserveUserUpdates"/> to define which properties represent
/// local user edits that should not be overwritten by incoming data.
/// </summary>
/// <typeparam name="TDB">The concrete database model type.</typeparam>
public class EntityDbBase<TDB> where TDB : class, new()
{
    /// <summary>
    /// Determines whether the existing entity should be updated with this entity's data.
    /// By default, this returns <c>true</c> (always update). Derived classes can override
    /// this to implement conditional update logic.
    /// </summary>
    /// <param name="entityDb">The existing entity from the database that would be updated.</param>
    /// <returns><c>true</c> to proceed with the update; <c>false</c> to skip it.</returns>
    public virtual bool CanUpdate(TDB entityDb)
    {
        // Default is to always overwrite the stored row; derived models narrow this.
        return true;
    }

    /// <summary>
    /// Preserves specific properties from the existing entity that should not be overwritten
    /// by incoming data. This is typically used to protect user-edited values (e.g. <c>IsUsed</c>,
    /// <c>ShortName</c>) from being reset when updated data arrives for the same entity.
    /// Derived classes should override this method and assign the appropriate properties
    /// from <paramref name="entityDb"/> to their corresponding local instance fields.
    /// </summary>
    /// <param name="entityDb">The existing entity from the database containing user-preserved values.</param>
    public virtual void PreserveUserUpdates(TDB entityDb)
    {
    }
}

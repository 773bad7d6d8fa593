namespace LorroRix.IDatabase;

/// <summary>
/// A table row that can find its stored copy: SqlExist with SqlExistParams selects it, MemoryCacheKey keys it in a cache.
/// </summary>
public interface IEntityDbExist
{
    string SqlExist { get; }
    object[] SqlExistParams { get; }
    string MemoryCacheKey { get; }
}

/// <summary>
/// A table row TDB that converts to and from its model T.
/// </summary>
public interface IEntityDbConvertible<T, TDB>
{
    T ConvertToModel();
    TDB ConvertToDb(T obj);
}

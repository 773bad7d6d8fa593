/*
 * Maps a stored report between its SQLite row and the Report model, copying the name, the last
 * update time and the report content bytes unchanged in both directions. Existence is checked by
 * Id only, so two reports with the same Name are separate rows.
 */
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model;

[Table(nameof(Report))]
public class ReportDB : EntityDbBase<ReportDB>, IEntity, IEntityDbExist, IEntityDbConvertible<Report, ReportDB>
{
    [PrimaryKey, AutoIncrement]
    public long Id { get; set; }
    public string? Name { get; set; }
    /// <summary>
    /// Stored as the DateTime it receives; nothing here converts it to UTC.
    /// </summary>
    public DateTime LastUpdateDateUtc { get; set; }
    public byte[]? ReportContent { get; set; }

    [Ignore]
    public object Key
    {
        get => Id;
        set
        {
            if (value == null)
                return;
            // Unboxes the key, so only a boxed long is accepted. Null is skipped.
            Id = (long)value;
        }
    }

    [Ignore]
    public bool IsNewEntity => Id <= 0;
    [Ignore]
    public string SqlExist => $"select * from {nameof(Report)} where {nameof(Id)} = ?";
    [Ignore]
    public object[] SqlExistParams => [Id];

    [Ignore]
    public string MemoryCacheKey => Id.ToString();

    public static implicit operator Report?(ReportDB? rp)
    {
        if (rp == null)
            return null;

        return new Report
        {
            Id = rp.Id,
            Name = rp.Name,
            LastUpdateDateUtc = rp.LastUpdateDateUtc,
            ReportContent = rp.ReportContent,
        };
    }

    /// <summary>
    /// A null model gives a null row, and ConvertToDb passes that through.
    /// </summary>
    public static implicit operator ReportDB?(Report? rp)
    {
        if (rp == null)
            return null;

        return new ReportDB
        {
            Id = rp.Id,
            Name = rp.Name,
            LastUpdateDateUtc = rp.LastUpdateDateUtc,
            ReportContent = rp.ReportContent,
        };
    }

    public Report ConvertToModel() => this;
    public ReportDB ConvertToDb(Report obj) => obj;
}

/*
 * Maps a pit board preset between its SQLite row and the PitBoardPreset model, keeping the preset
 * items as a JSON string in Content. Reading sets the model's JsonItems and then has the model
 * rebuild its items from it. Writing stores JsonItems back without serializing anything itself.
 */
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model;

[Table(nameof(PitBoardPreset))]
public class PitBoardPresetDB : EntityDbBase<PitBoardPresetDB>, IEntity, IEntityDbExist, IEntityDbConvertible<PitBoardPreset, PitBoardPresetDB>
{
    [PrimaryKey, AutoIncrement]
    public long Id { get; set; }
    public string? Name { get; set; }
    public string? Content { get; set; }

    [Ignore]
    public object Key
    {
        get => Id;
        set
        {
            if (value == null)
                return;
            Id = (long)value;
        }
    }

    [Ignore]
    public bool IsNewEntity => Id <= 0;
    /// <summary>
    /// Existence is checked by Id only, so two presets with the same Name are separate rows.
    /// </summary>
    [Ignore]
    public string SqlExist => $"select * from {nameof(PitBoardPreset)} where {nameof(Id)} = ?";
    [Ignore]
    public object[] SqlExistParams => [Id];

    [Ignore]
    public string MemoryCacheKey => Id.ToString();

    public static implicit operator PitBoardPreset?(PitBoardPresetDB? presetDb)
    {
        if (presetDb == null)
            return null;

        var preset = new PitBoardPreset
        {
            Id = presetDb.Id,
            Name = presetDb.Name,
            JsonItems = presetDb.Content,
        };
        // This call must come after the initializer, because it reads the JsonItems set just
        // above.
        preset.DeserializeItemsFromJSON();
        return preset;
    }

    public static implicit operator PitBoardPresetDB?(PitBoardPreset? preset)
    {
        if (preset == null)
            return null;

        // Content takes JsonItems as it is, so changes to the items reach the table only once
        // JsonItems itself has been updated.
        return new PitBoardPresetDB
        {
            Id = preset.Id,
            Name = preset.Name,
            Content = preset.JsonItems,
        };
    }

    public PitBoardPreset ConvertToModel() => this;
    public PitBoardPresetDB ConvertToDb(PitBoardPreset obj) => obj;
}

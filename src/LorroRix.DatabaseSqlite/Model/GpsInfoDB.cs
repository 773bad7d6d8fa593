/*
 * Stores the GPS positions of one lap as a single compressed byte blob in the Gps table, keyed by
 * the lap's Id rather than by an auto-increment Id of its own. Writing serializes and compresses
 * the position list through RcSerializer.Instance. Reading decompresses the blob and casts the
 * result back to ListCloneable of GpsLight.
 */
using LorroRix.ObjectData.Serializer;

namespace LorroRix.DatabaseSqlite.Model
{
    [Table("Gps")]
    public class GpsInfoDB : EntityDbBase<GpsInfoDB>,
                             ObjectData.Types.IEntity,
                             IDatabase.IEntityDbExist,
                             IDatabase.IEntityDbConvertible<ObjectData.GpsInfo, GpsInfoDB>
    {
        /// <summary>
        /// Primary key without AutoIncrement, so the caller must supply the lap's Id; a value of
        /// zero or below counts as a new entity.
        /// </summary>
        [PrimaryKey]
        public long LapId { get; set; }

        /// <summary>
        /// Compressed serialized form of the positions list, produced by
        /// ObjectToByteArrayCompressed.
        /// </summary>
        public byte[] Positions { get; set; }
        #region implementations for IDbExtension ------------------------------
        [Ignore]
        public object Key
        {
            get => LapId;
            set
            {
                if (value == null)
                    return;
                LapId = (long)value;
            }
        }

        [Ignore]
        public bool IsNewEntity => LapId <= 0;

        [Ignore]
        public string SqlExist => "select * from Gps where LapId = ?";

        [Ignore]
        public object[] SqlExistParams => new object[] { LapId };

        [Ignore]
        public string? MemoryCacheKey => LapId.ToString();
        #endregion implementations for IDbExtension ----------------------------

        #region implementations for IDbConvertable -----------------------------
        /// <summary>
        /// The hard cast throws InvalidCastException if the decompressed object is of another type;
        /// a null result passes through as null Positions.
        /// </summary>
        public static implicit operator ObjectData.GpsInfo(GpsInfoDB gl)
        {
            if (gl == null) return null!;

            return new ObjectData.GpsInfo
            {
                LapId = gl.LapId,
                Positions = (Atom.Core.ListCloneable<ObjectData.GpsLight>)RcSerializer.Instance.ByteArrayDecompressedToObject(gl.Positions),
            };
        }

        /// <summary>
        /// Compresses the whole positions list into one blob, so each save rewrites all positions
        /// of the lap.
        /// </summary>
        public static implicit operator GpsInfoDB(ObjectData.GpsInfo gl)
        {
            if (gl == null) return null!;

            return new GpsInfoDB
            {
                LapId = gl.LapId,
                Positions = RcSerializer.Instance.ObjectToByteArrayCompressed(gl.Positions),
            };
        }

        public ObjectData.GpsInfo ConvertToModel() => this;

        public GpsInfoDB ConvertToDb(ObjectData.GpsInfo obj) => obj;
        #endregion implementations for IDbConvertable --------------------------
    }
}

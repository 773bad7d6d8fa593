/*
 * Carries one timed race data point within a session for transport and display. Every setter first
 * throws the exception from GetNoEditableException when the inherited IsReadOnly flag is set, then
 * stores the value and raises PropertyChanged with the property name. The private fields, not the
 * properties, carry the DataMember orders, so serialization and Clone both work on state directly
 * without the read-only check or change notifications. Key, ParentId and ItemId map the entity and
 * parent/child interfaces onto Id and SessionId.
 */
namespace LorroRix.ObjectData
{
	using System.ComponentModel;
	using System.Runtime.Serialization;
	using Atom.Core;
	using Atom.Mvp;
	using ProtoBuf;
	using LorroRix.ObjectData.Types;
	using LorroRix.StaticData;

	/// <summary>
	/// Data transport object that represent a item of a race. Items can contain
	/// the current race time, the current position of a competitor,
	/// the average speed of a competitor etc.
	/// </summary>
	[DataContract]
	public class RaceItem : ReadOnlyViewModelBase, IEntity, ITimeObject, IParentIdItemId<long, long> // DON'T CHANGE THIS WITH A RECORD
	{
		#region private fields

		/// <summary>
		/// protobuf-net uses each DataMember Order as the field tag, so these numbers must stay
		/// fixed once data has been written with them; a new field takes the next free number, 12.
		/// </summary>
		[DataMember(Order = 1)]
		private long _id;
		[DataMember(Order = 2)]
		private long _sessionId;
		[DataMember(Order = 3)]
		private string _name;
		[DataMember(Order = 4)]
		private ItemType _itemType;
		[DataMember(Order = 5)]
		private long _passingTime;
		[DataMember(Order = 6)]
		private double _raceTime;
		[DataMember(Order = 7)]
		private string _sectorId;
		[DataMember(Order = 8)]
		private double _totalStoppedTime;
		[DataMember(Order = 9)]
		private string _externalId;
		[DataMember(Order = 10)]
		private long _receivedTime;

		/// <summary>
		/// Nullable so that "no value" stays distinct from 0.0.
		/// </summary>
		[DataMember(Order = 11)]
		private double? _valueDouble;

		#endregion

		#region constructors

		public RaceItem()
		{
		}

		#endregion

		#region properties

		[Browsable(false)]
		public long Id
		{
			get { return _id; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				_id = value;
				OnPropertyChanged(nameof(Id));
			}
		}

		[Browsable(false)]
		public long SessionId
		{
			get { return _sessionId; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				_sessionId = value;
				OnPropertyChanged(nameof(SessionId));
			}
		}

		public string Name
		{
			get { return _name; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				_name = value;
				OnPropertyChanged(nameof(Name));
			}
		}

		public ItemType ItemType
		{
			get { return _itemType; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				_itemType = value;
				OnPropertyChanged(nameof(ItemType));
			}
		}

		public long PassingTime
		{
			get { return _passingTime; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				_passingTime = value;
				OnPropertyChanged(nameof(PassingTime));
			}
		}

		public double RaceTime
		{
			get { return _raceTime; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				_raceTime = value;
				OnPropertyChanged(nameof(RaceTime));
			}
		}

		public string SectorId
		{
			get { return _sectorId; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				_sectorId = value;
				OnPropertyChanged(nameof(SectorId));
			}
		}

		public double TotalStoppedTime
		{
			get { return _totalStoppedTime; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				_totalStoppedTime = value;
				OnPropertyChanged(nameof(TotalStoppedTime));
			}
		}

		public double? ValueDouble
		{
			get { return _valueDouble; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				_valueDouble = value;
				OnPropertyChanged(nameof(ValueDouble));
			}
		}

		public string ExternalId
		{
			get { return _externalId; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				_externalId = value;
				OnPropertyChanged(nameof(ExternalId));
			}
		}

		public long ReceivedTime
		{
			get { return _receivedTime; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				_receivedTime = value;
				OnPropertyChanged(nameof(ReceivedTime));
			}
		}

		/// <summary>
		/// Excluded from both DataContract and protobuf serialization and not copied by Clone, so
		/// it is lost when the item is sent or cloned; it also raises no change notification.
		/// </summary>
		[IgnoreDataMember]
		[ProtoIgnore]
		public long CarId { get; set; }

		#endregion

		#region methods

		/// <summary>
		/// Clone the current instance.
		/// </summary>
		/// <returns>a copy of the current instance</returns>
		public override object Clone()
		{
			// Copies through the fields so a read-only source can still be cloned without tripping
			// the setters' checks; strings are shared as they are immutable, and CarId starts at 0
			// on the copy.
			return new RaceItem
			{
				_id = _id,
				_itemType = _itemType,
				_name = _name,
				_sectorId = _sectorId,
				_sessionId = _sessionId,
				_passingTime = _passingTime,
				_raceTime = _raceTime,
				_totalStoppedTime = _totalStoppedTime,
				_externalId = _externalId,
				_receivedTime = _receivedTime,
				_valueDouble = _valueDouble
			};
		}

		#endregion

		#region IEntity

		/// <summary>
		/// Represent a unique identifier of an instance
		/// </summary>
		[Browsable(false)]
		[IgnoreDataMember]
		public object Key
		{
			get { return Id; }
			// A null key is ignored. Other values are unboxed to long, so Key = 5L sets Id to 5
			// while a boxed int 5 throws InvalidCastException; the assignment goes through Id,
			// which repeats the read-only check and raises PropertyChanged for Id.
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				if (value is null)
				{
					return;
				}

				Id = (long)value;
			}
		}

		/// <summary>
		/// Represent if the instance is an new entity represented elsewhere
		/// </summary>
		[Browsable(false)]
		[IgnoreDataMember]
		public bool IsNewEntity => Id <= 0;
		#endregion

		#region IParentIdItemId

		/// <summary>
		/// Return the parent identifier
		/// </summary>
		[Browsable(false)]
		[IgnoreDataMember]
		public long ParentId => SessionId;

		/// <summary>
		/// Return item id
		/// </summary>
		[Browsable(false)]
		[IgnoreDataMember]
		public long ItemId => Id;

		#endregion
	}
}

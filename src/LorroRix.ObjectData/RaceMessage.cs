/*
 * Carries one timed text message within a session for transport and display, following the same
 * pattern as the race item. Setters throw when the inherited IsReadOnly flag is set and raise
 * PropertyChanged otherwise, the fields carry the DataMember orders, and Key, ParentId and ItemId
 * map onto Id and SessionId.
 */
namespace LorroRix.ObjectData
{
	using System.ComponentModel;
	using System.Runtime.Serialization;
	using Atom.Core;
	using Atom.Mvp;
	using ProtoBuf;

	using LorroRix.ObjectData.Types;

	[DataContract]
	public class RaceMessage : ReadOnlyViewModelBase, IEntity, ITimeObject, IParentIdItemId<long, long>	// DON'T CHANGE THIS WITH A RECORD
	{
		#region private fields

		/// <summary>
		/// These orders serve as protobuf-net field tags as well as DataContract order, so the
		/// numbers 1 to 7 must stay fixed and new fields start from 8.
		/// </summary>
		[DataMember(Order = 1)]
		private long _id;
		[DataMember(Order = 2)]
		private long _sessionId;
		[DataMember(Order = 3)]
		private string _message;
		[DataMember(Order = 4)]
		private long _passingTime;
		[DataMember(Order = 5)]
		private double _raceTime;
		[DataMember(Order = 6)]
		private string _externalId;
		[DataMember(Order = 7)]
		private long _receivedTime;

		#endregion

		#region constructors

		public RaceMessage()
		{
		}

		#endregion

		#region properties

		public long Id
		{
			get
			{ return _id; }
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

		public long SessionId
		{
			get
			{ return _sessionId; }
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

		public string Message
		{
			get
			{ return _message; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				_message = value;
				OnPropertyChanged(nameof(Message));
			}
		}

		public long PassingTime
		{
			get
			{ return _passingTime; }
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
			get
			{ return _raceTime; }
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

		public string ExternalId
		{
			get
			{ return _externalId; }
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
			get
			{ return _receivedTime; }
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
		/// Not serialized by either serializer and not copied by Clone, so a received or cloned
		/// message has CarId 0.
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
			// Field copy that bypasses the read-only checks and raises no notifications, so it
			// works on a read-only source; strings are shared since they are immutable.
			return new RaceMessage
			{
				_id = _id,
				_message = _message,
				_passingTime = _passingTime,
				_raceTime = _raceTime,
				_sessionId = _sessionId,
				_externalId = _externalId,
				_receivedTime = _receivedTime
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
			// Ignores null and unboxes anything else to long, so only a boxed long is accepted: 7L
			// sets Id to 7, while a boxed int throws InvalidCastException. The write goes through
			// Id, which raises PropertyChanged for Id.
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				if(value is null)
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

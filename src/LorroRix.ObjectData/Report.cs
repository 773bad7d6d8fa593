/*
 * Holds a named report with its last UTC update time and optional binary content. Setters throw
 * when the inherited IsReadOnly flag is set and raise PropertyChanged otherwise; Key and
 * IsNewEntity read the id field directly, and Clone produces an independent copy of the content
 * bytes.
 */
namespace LorroRix.ObjectData
{
	using System;
	using System.ComponentModel;
	using System.Runtime.Serialization;
	using Atom.Core;
	using Atom.Mvp;

	/// <summary>
	/// Report entity
	/// </summary>
	[DataContract]
	public class Report : ReadOnlyViewModelBase, Types.IEntity
	{
		#region private fields

		[DataMember(Order = 1)]
		private long _id;
		[DataMember(Order = 2)]
		private string _name;
		[DataMember(Order = 3)]
		private DateTime _lastUpdateDateUtc;
		[DataMember(Order = 4)]
		private byte[]? _reportContent;

		#endregion

		#region constructor

		public Report()
		{

		}

		#endregion

		#region properties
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

		public DateTime LastUpdateDateUtc
		{
			get { return _lastUpdateDateUtc; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				_lastUpdateDateUtc = value;
				OnPropertyChanged(nameof(LastUpdateDateUtc));
			}
		}

		public byte[]? ReportContent
		{
			get { return _reportContent; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				_reportContent = value;
				OnPropertyChanged(nameof(ReportContent));
			}
		}
		#endregion

		#region IEntity
		[IgnoreDataMember]
		public object Key
		{
			get { return _id; }
			set
			{
				if (IsReadOnly)
				{
					throw GetNoEditableException();
				}

				if (value == null)
				{
					return;
				}

				// Writes the field directly and raises PropertyChanged for Key rather than Id, so
				// handlers watching Id get no notice; a boxed value other than long, such as an
				// int, throws InvalidCastException.
				_id = (long)value;
				OnPropertyChanged(nameof(Key));
			}
		}

		[Browsable(false)]
		[IgnoreDataMember]
		public bool IsNewEntity
		{
			// An id of 0 or below, as on a freshly constructed report, counts as a new entity.
			get { return _id <= 0; }
		}
		#endregion

		#region Methods

		/// <summary>
		/// Clone the current instance.
		/// </summary>
		public override object Clone()
		{
			byte[]? clonedArray = null;

			// Copies the bytes so changes to the clone's array leave the original untouched; null
			// content stays null on the clone.
			if( _reportContent is not null )
			{
				clonedArray = new byte[_reportContent.Length];
				_reportContent.CopyTo( clonedArray, 0 );
			}

			return new Report
			{
				_id = _id,
				_name = _name,
				_lastUpdateDateUtc = _lastUpdateDateUtc,
				_reportContent = clonedArray
			};
		}

		#endregion
	}
}

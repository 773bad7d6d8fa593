/*
 * A list of extrapolated laps with read-only copy, lock, unlock and clone operations. The copy
 * methods build new collections from per-item copies and skip null entries, so a copy can hold
 * fewer items than the source. SetReadOnly and SetWritable only pass the caller on to each lap, do
 * nothing for a null caller, and leave the collection's own IsReadOnly flag as it is.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Atom.Mvp;


namespace LorroRix.ObjectData.Calculation
{
	public class LapExtrapolatedCollection : List<LapExtrapolated>, IReadOnlyObjectBase, ICloneable
	{
		private bool _isReadOnly;

		public LapExtrapolatedCollection()
			: base()
		{ }

		public LapExtrapolatedCollection(int capacity)
			: base(capacity)
		{ }

		public LapExtrapolatedCollection(System.Collections.Generic.IEnumerable<LapExtrapolated> collection)
			: base(collection)
		{ }

		#region IReadOnlyObjectBase
		[Browsable(false)]
		public bool IsReadOnly
		{
			get { return _isReadOnly; }
			private set { _isReadOnly = value; }
		}

		/// <summary>
		/// The result goes through an as cast, so it is null unless T can hold a
		/// LapExtrapolatedCollection.
		/// </summary>
		public virtual T CreateWritableCopy<T>() where T : class, new()
		{
			LapExtrapolatedCollection ret = new LapExtrapolatedCollection();

			ret.IsReadOnly = false;
			for (int i = 0; i < Count; i++)
			{
				var copy = this[i]?.CreateWritableCopy<LapExtrapolated>();
				if (copy != null)
				{
					ret.Add(copy);
				}
			}

			return ret as T;
		}

		public virtual object CreateReadOnlyCopy()
		{
			LapExtrapolatedCollection ret = new LapExtrapolatedCollection();

			ret.IsReadOnly = true;
			for (int i = 0; i < Count; i++)
			{
				// An item whose read-only copy is not a LapExtrapolated is dropped along with
				// nulls.
				var copy = this[i]?.CreateReadOnlyCopy() as LapExtrapolated;
				if (copy != null)
				{
					ret.Add(copy);
				}
			}

			return ret;
		}

		public void SetReadOnly(IReadOnlyDataManager caller)
		{
			if (caller != null)
			{
				for (int i = 0; i < Count; i++)
				{
					this[i]?.SetReadOnly(caller);
				}
			}
		}

		public void SetWritable(IReadOnlyDataManager caller)
		{
			if (caller != null)
			{
				for (int i = 0; i < Count; i++)
				{
					this[i]?.SetWritable(caller);
				}
			}
		}
		#endregion

		#region ICloneable
		public object Clone()
		{
			// Capacity starts at Count; each non-null lap is deep-copied through its own Clone.
			LapExtrapolatedCollection collection = new LapExtrapolatedCollection(Count);

			foreach (var item in this)
			{
				if (item != null)
				{
					collection.Add(item.Clone() as LapExtrapolated);
				}
			}

			return collection;
		}
		#endregion
	}
}

using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Atom.Mvp.DataManager
{
	/// <summary>
	/// Delta Item
	/// </summary>
	/// <typeparam name="T"></typeparam>
	[DataContract]
	public class DeltaItem<T, D> where T : class
	{
		#region Constructors
		/// <summary>
		/// Constructeur
		/// </summary>
		public DeltaItem()
		{
		}

		/// <summary>
		/// Constructeur
		/// </summary>
		/// <param name="newOrUpdatedItems">Nouveaux éléments ou éléments modifiés</param>
		/// <param name="deletedItems">Eléments à supprimer</param>
		public DeltaItem(IEnumerable<T> newOrUpdatedItems, IEnumerable<D> deletedItems)
		{
			NewOrUpdatedItems = newOrUpdatedItems;
			DeletedItems = deletedItems;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Nouveaux éléments ou éléments modifiés
		/// </summary>
		[DataMember(Order = 1)]
		public IEnumerable<T> NewOrUpdatedItems { get; private set; }

		/// <summary>
		/// Eléments à supprimer
		/// </summary>
		[DataMember(Order = 2)]
		public IEnumerable<D> DeletedItems { get; private set; }
		#endregion
	}
}

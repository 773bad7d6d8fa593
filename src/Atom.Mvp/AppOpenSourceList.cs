using System.Collections.Generic;

namespace Atom.Mvp
{
	/// <summary>
	/// Liste des Open Source référencés
	/// </summary>
	public sealed class AppOpenSourceList
	{
		#region Private fields
		/// <summary>
		/// Created when the type is first used; the empty static constructor keeps initialisation
		/// from running earlier than that.
		/// </summary>
		private static readonly AppOpenSourceList _Instance = new AppOpenSourceList();
		private List<string> _listOpenSource;
		#endregion

		#region Constructors
		static AppOpenSourceList()
		{
		}

		private AppOpenSourceList()
		{
			_listOpenSource = new List<string>();
		}
		#endregion

		#region Liste des Lib References
		/// <summary>
		/// Instance unique
		/// </summary>
		public static AppOpenSourceList Instance
		{
			get
			{
				return _Instance;
			}
		}

		/// <summary>
		/// Retourne la liste des bibliothèques Open Source
		/// </summary>
		public string[] OpenSourceList
		{
			get
			{
				// Returns a copy, so callers cannot alter the registered list.
				return _listOpenSource?.ToArray();
			}
		}
		#endregion

		/// <summary>
		/// AddOpenSourceLib
		/// </summary>
		/// <param name="lib"></param>
		public void AddOpenSourceLib(string lib)
		{
			// Null, empty or whitespace names are ignored; duplicates are kept.
			if (!string.IsNullOrWhiteSpace(lib))
			{
				_listOpenSource.Add(lib);
			}
		}
	}
}

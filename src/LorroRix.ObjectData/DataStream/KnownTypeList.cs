/*
 * Builds a list of the concrete classes in the LorroRix.ObjectData.DataStream namespace that
 * implement IDataStreamConfig, filled once by the static constructor.
 */
using System.Reflection;

namespace LorroRix.ObjectData.DataStream
{
	public static class KnownTypeList
	{
		private static IEnumerable<Type> _knownTypes;
		public static IEnumerable<Type> KnownTypes => _knownTypes;

		static KnownTypeList()
		{
			List<Type> list = new List<Type>();

			Assembly[] assemblyArray = AppDomain.CurrentDomain.GetAssemblies();

			if (assemblyArray != null)
			{
				// Only the first loaded assembly whose name contains this text is scanned; if none
				// is loaded yet, the list stays empty.
				Assembly? assembly = assemblyArray.FirstOrDefault(x => x.FullName.Contains("LorroRix.ObjectData"));

				if (assembly != null)
				{
					var typeArray = assembly.GetTypes();

					foreach (var t in typeArray)
					{
						if (t.Namespace == "LorroRix.ObjectData.DataStream" && t.ReflectedType != typeof(KnownTypeList) && typeof(IDataStreamConfig).IsAssignableFrom(t) && t.IsClass)
						{
							list.Add(t);
						}
					}
				}
			}

			_knownTypes = list;
		}
	}
}

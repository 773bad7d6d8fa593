// Stand-in for the third-party reporting library (utilities, data filtering, data access):
// plain data holders with the members the project calls, no rendering.
using System.IO;
using System.Reflection;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public struct PointFloat
    {
        public PointFloat(float x, float y) { X = x; Y = y; }
        public float X { get; set; }
        public float Y { get; set; }
    }

    /// <summary>Assemblies and classes that saved layouts may restore, kept as lists.</summary>
    public static class DeserializationSettings
    {
        private static readonly HashSet<Assembly> _assemblies = new();
        private static readonly HashSet<Type> _classes = new();
        public static void RegisterTrustedAssembly(Assembly assembly) { lock (_assemblies) _assemblies.Add(assembly); }
        public static void RegisterTrustedClass(Type type) { lock (_classes) _classes.Add(type); }
    }
}

namespace DevExpress.Utils.Serializing
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class XtraSerializablePropertyAttribute : Attribute { }
}

namespace DevExpress.Utils.Svg
{
    /// <summary>An SVG document kept as its bytes.</summary>
    public class SvgImage
    {
        private readonly byte[] _data;
        private SvgImage(byte[] data) { _data = data; }

        public static SvgImage FromStream(Stream stream)
        {
            using var ms = new MemoryStream();
            stream.CopyTo(ms);
            return new SvgImage(ms.ToArray());
        }

        public void Save(Stream stream) => stream.Write(_data, 0, _data.Length);
    }
}

namespace DevExpress.Data.Filtering
{
    public interface ICustomFunctionOperator
    {
        string Name { get; }
        object Evaluate(params object[] operands);
        Type ResultType(params Type[] operands);
    }
}

namespace DevExpress.DataAccess.ObjectBinding
{
    /// <summary>Data source described by an item type; the data itself is set by the caller.</summary>
    public class ObjectDataSource
    {
        public string Name { get; set; }
        public Type DataSourceType { get; set; }
        public object DataSource { get; set; }

        /// <summary>Loads the data of a bound data member; this stand-in has no data access to run.</summary>
        public void Fill() { }
    }
}

namespace DevExpress.DataAccess.Wizard.Model
{
    public interface IDataSourceModel { }
}

namespace DevExpress.Utils.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>Index of the first item matching the predicate, or -1.</summary>
        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            int i = 0;
            foreach (T item in source)
            {
                if (predicate(item)) return i;
                i++;
            }
            return -1;
        }
    }
}

/*
 * Offers one creatable type, labelled "New Ghost", and builds its default instance with the short
 * name "New" and a zero time offset. Nothing is created unless a class was given to the
 * constructor.
 */
using DevExpress.Mvvm.Native;
using LorroRix.ObjectData;
using System.Collections.Generic;


namespace LorroRix.Client.ObjectData.ItemInitializer
{
    public class GhostItemInitializer : IInstanceInitializer
    {
        private Class _class;

        public GhostItemInitializer(Class aClass)
        {
            _class = aClass;
        }

        public IEnumerable<TypeInfo> Types => new List<TypeInfo>()
        {
            new TypeInfo(typeof(Ghost), "New Ghost"),
        };

        public object CreateInstance(TypeInfo type)
        {
            // Without a class the initializer returns null for every type.
            if (_class == null)
                return null;

            if (type.Type == typeof(Ghost))
            {
                return new Ghost()
                {
                    ShortName = "New",
                    OffsetTime = 0.0,
                };
            }
            else
            {
                // An unknown type yields a bare object, not null.
                return new object();
            }
        }
    }
}

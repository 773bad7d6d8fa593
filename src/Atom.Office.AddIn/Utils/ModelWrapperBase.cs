using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Atom.Office.AddIn.Utils
{
    /// <summary>
    /// Represents a base class for model wrappers that provides property mapping functionality.
    /// </summary>
    /// <typeparam name="T">The type of the wrapped object.</typeparam>
    public class ModelWrapperBase<T> where T : class
    {
        /// <summary>
        /// Initializes a new instance of the ModelWrapperBase class.
        /// </summary>
        public ModelWrapperBase()
        {
            // The mapping is built during construction, so an override of BuildPropertiesMapping
            // runs before any derived constructor body.
            PropertiesMapping = new Dictionary<string, (bool isDefaultField, Func<T, object?> getValue)>();
            BuildPropertiesMapping();
        }

        /// <summary>
        /// Gets or sets the dictionary that maps property names to tuples containing a boolean value indicating whether the field is a default field and a function to get the value of the field.
        /// </summary>
        public Dictionary<string, (bool isDefaultField, Func<T, object?> getValue)> PropertiesMapping { get; private set; }


        /// <summary>
        /// Gets the collection of property names from the PropertiesMapping dictionary.
        /// </summary>
        public IEnumerable<string> PropertiesNames => PropertiesMapping.Keys;

        private readonly HashSet<Type> _typesBeingMapped = new HashSet<Type>();

        /// <summary>
        /// Gets the default properties names.
        /// </summary>
        public IEnumerable<string> DefaultPropertiesNames
        {
            get 
            {
                // Currently every mapping is built with the default flag set, so this equals
                // PropertiesNames unless an override adds non-default entries.
                return PropertiesMapping.Where(x=>x.Value.isDefaultField).Select(x=>x.Key).ToArray();
            }
        }

        /// <summary>
        /// Builds the properties mapping for the model wrapper.
        /// </summary>
        protected virtual void BuildPropertiesMapping()
        {
            AutoBuildPropertyMappingRec();
        }


        /// <summary>
        /// Recursively builds the property mapping for the model wrapper.
        /// </summary>
        private void AutoBuildPropertyMappingRec()
        {
            //find all DataMember properties
            var dataMemberproperties = typeof(T).GetProperties().Where((p) =>
            {
                // Only properties marked with DataMember are mapped; inherited attributes are not
                // considered.
                return (p.GetCustomAttributes(typeof(DataMemberAttribute), false).Any());
            });

            //recursively map found properties
            if (dataMemberproperties != null)
                foreach (var prop in dataMemberproperties)
                {
                    // Value types map directly; class types other than strings and collections are
                    // walked into.
                    if (prop.PropertyType.IsClass) //simple properties are not classes (for now)
                    {
                        if (prop.PropertyType != typeof(string)) //strings are classes !!!
                        {
                            if (prop.PropertyType.GetInterface(nameof(IEnumerable)) == null) //property is an object 
                            {
                                // Nested members are keyed as "Parent.Child", e.g. a DataMember
                                // Address holding City gives "Address.City".
                                AutoBuildPropertyMappingRec(prop, (o) => { return prop.GetValue(o); }, prop.Name);
                            }
                            //else it is an IEnumerable object move to the next property (not supported for now)
                        }
                        else // is a string
                        {
                            PropertiesMapping[prop.Name] = new(true, (o) => { return prop.GetValue(o); });
                        }
                    }
                    else //simple property
                    {
                        PropertiesMapping[prop.Name] = new(true, (o) => { return prop.GetValue(o); });
                    }
                }
        }

        /// <summary>
        /// Recursively builds the property mapping for the model wrapper.
        /// </summary>
        /// <param name="parentProperty">The parent property.</param>
        /// <param name="parentGetValue">The function to get the value of the parent property.</param>
        /// <param name="parentPath">The full path of the parent property, e.g. "Car.Team".</param>
        private void AutoBuildPropertyMappingRec(PropertyInfo parentProperty, Func<T, object> parentGetValue, string parentPath)
        {
            if (parentProperty.PropertyType == typeof(T) || !_typesBeingMapped.Add(parentProperty.PropertyType))
                return;

            //find all DataMember properties
            var dataMemberproperties = parentProperty.PropertyType.GetProperties().Where((p) =>
            {
                return (p.GetCustomAttributes(typeof(DataMemberAttribute), false).Any());
            });

            //recursively map found properties
            if (dataMemberproperties != null)
                foreach (var prop in dataMemberproperties)
                {
                    if (prop.PropertyType.IsClass) //simple properties are not classes (for now)
                    {
                        if (prop.PropertyType != typeof(string)) //strings are classes !!!
                        {
                            if (prop.PropertyType.GetInterface(nameof(IEnumerable)) == null) //property is an object 
                            {
                                // Nested members are keyed by their full path, e.g. "Car.Team.Name",
                                // so parents of the same name at different places do not collide.
                                AutoBuildPropertyMappingRec(prop, (o) => { var p = parentGetValue(o); return p != null ? prop.GetValue(p) : null; }, parentPath + "." + prop.Name);
                            }
                            //else it is an IEnumerable object move to the next property (not supported for now)
                        }
                        else // is a string
                        {
                            PropertiesMapping[parentPath + "." + prop.Name] = new(true, (o) => { var p = parentGetValue(o); return p != null ? prop.GetValue(p) : null; });
                        }
                    }
                    else //simple property
                    {
                        PropertiesMapping[parentPath + "." + prop.Name] = new(true, (o) => { var p = parentGetValue(o); return p != null ? prop.GetValue(p) : null; });
                    }
                }

            _typesBeingMapped.Remove(parentProperty.PropertyType);
        }

    }
}

/*
 * Describes a named custom view for an event as a list of display items, carried in serialized
 * form only as JSON text. The item list itself is not a data member. SerializeItemsToJSON turns a
 * list of items into the JSON field, and DeserializeItemsFromJSON rebuilds the readable Items list
 * from it. After loading, or after writing new JSON, that second call is needed before Items
 * reflects the data. Subclasses such as PitBoardPreset are registered for both the data-contract
 * and protobuf serializers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using Atom.Mvp;
using ProtoBuf;
using LorroRix.ObjectData.Types;
using Atom.Core.Editors;
using System.ComponentModel;

namespace LorroRix.ObjectData
{
    /// <summary>
    /// ProtoInclude tag 1000 marks the PitBoardPreset subtype in protobuf data and must not collide
    /// with the field numbers 1 to 4 used here.
    /// </summary>
    [DataContract]
    [KnownType(typeof(PitBoardPreset))]
    [ProtoInclude(1000, typeof(PitBoardPreset))]
    public class CustomView : ReadOnlyViewModelBase, IEntity
    {
        #region Fields

        [DataMember(Order = 1)]
        private long _id;

        [DataMember(Order = 2)]
        private long _eventId;

        [DataMember(Order = 3)]
        private string _name;

        /// <summary>
        /// Working copy behind Items. It has no DataMember, so serializers ignore it and _jsonItems
        /// is the persisted form.
        /// </summary>
        private List<DisplayItemInformation> _items;
        [DataMember(Order = 4)]
        private string _jsonItems;

        #endregion

        #region Constructors

        public CustomView()
        {
            _items = new List<DisplayItemInformation>();
        }
        #endregion

        #region Properties

        [Browsable(false)]
        public long Id
        {
            get { return _id; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// Gets / sets event to which this view belongs
        /// </summary>
        [Browsable(false)]
        public long EventId
        {
            get { return _eventId; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _eventId = value;
                OnPropertyChanged(nameof(EventId));
            }
        }
        
        /// <summary>
        /// Gets / sets the display name of the view
        /// </summary>
        [DisplayName("View Name"), Description("The view name.")]
        [Required]
        [PropertyOrderAttribute(1)]
        [Browsable(true)]
        public string Name
        {
            get { return _name; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Gets / sets the items of the view
        /// </summary>
        [DisplayName("Items to display"), Description("The list of items to display in the view")]
        [PropertyOrderAttribute(2)]
        [Browsable(true)]
        [ProtoIgnore, IgnoreDataMember]
        public IReadOnlyCollection<DisplayItemInformation> Items
        {
            // Returns a read-only wrapper over the current list, so callers cannot add or remove
            // items, though the items themselves stay editable. An old wrapper does not see a
            // later replacement of _items.
            get { return _items.AsReadOnly(); }
        }

        /// <summary>
        /// Gets / sets the serialized items of the view
        /// </summary>
        [Browsable(false)]
        [Required]
        public string JsonItems
        {
            get { return _jsonItems; }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _jsonItems = value;
                OnPropertyChanged(nameof(JsonItems));
            }
        }
        #endregion

        #region IEntity / IKey Implementation

        /// <summary>
        /// Gets / sets the key.
        /// </summary>
        [Browsable(false), IgnoreDataMember]
        public object Key
        {
            get
            {
                return _id;
            }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();
                
                // A null key is ignored, and anything other than a boxed long makes the unboxing
                // cast throw.
                if (value == null)
                    return;
                
                // This writes _id directly and raises PropertyChanged for Key, so listeners on Id
                // are not notified.
                _id = (long)value;
                OnPropertyChanged(nameof(Key));
            }
        }

        /// <summary>
        /// Gets / sets whether the entity is a new entity.
        /// </summary>
        [Browsable(false), IgnoreDataMember]
        public bool IsNewEntity
        {
            get { return (_id <= 0); }
        }

        #endregion

        /// <summary>
        /// Writes the given items into _jsonItems without touching _items, checking IsReadOnly or
        /// raising PropertyChanged. Null input and any serializer failure both leave _jsonItems
        /// null.
        /// </summary>
        public void SerializeItemsToJSON(IEnumerable<DisplayItemInformation> items)
        {
            if (items == null)
            {
                _jsonItems = null;
                return;
            }

            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(List<DisplayItemInformation>));
                    // The items are copied into a List so the serializer sees exactly the declared
                    // root type. The KnownType list on DisplayItemInformation lets it write each
                    // concrete subclass with its type hint.
                    ser.WriteObject(stream, new List<DisplayItemInformation>(items));
                    var byteData = stream.ToArray();
                    // DataContractJsonSerializer writes UTF-8, so the bytes are decoded to text
                    // with the same encoding, which the deserializer reverses.
                    _jsonItems = Encoding.UTF8.GetString(byteData, 0, byteData.Length);
                }
            }
            catch (Exception)
            {
                _jsonItems = null;
            }
        }
        /// <summary>
        /// Replaces the item list from _jsonItems. Null or empty text leaves the current list
        /// unchanged, and a parse failure leaves an empty list.
        /// </summary>
        public void DeserializeItemsFromJSON()
        {
            if (string.IsNullOrEmpty(_jsonItems))
            {
                return;
            }

            try
            {
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(_jsonItems)))
                {
                    DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(List<DisplayItemInformation>));
                    _items = deserializer.ReadObject(stream) as List<DisplayItemInformation>;
                }
            }
            catch (Exception)
            {
                _items = new List<DisplayItemInformation>();
            }
        }
        #region System.ICloneable Implementation

        /// <summary>
        /// Copies the JSON text and deep-copies the item list by cloning each item, so editing the
        /// clone's items leaves this view's items alone. If _items is null, the clone keeps the
        /// empty list its constructor made.
        /// </summary>
        public override object Clone()
        {
            CustomView ret = new CustomView
            {
                _id = _id,
                _name = _name,
                _eventId = _eventId,
                _jsonItems = _jsonItems,
            };
         
            if (_items != null)
            {
                ret._items = new List<DisplayItemInformation>();
                foreach (DisplayItemInformation item in _items)
                {
                    ret._items.Add(item.Clone() as DisplayItemInformation);
                }
            }
            return ret;
        }
        #endregion
    }
}

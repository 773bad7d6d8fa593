using Atom.Core.Serialization;
using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Drawing;

namespace LorroRix.ObjectData.ObjectValueWrapper
{
    /// <summary>
    /// This is the class which will be registered in IoC container.
    /// It finds correct <see cref="IProtobufObjectValueWrapper"/> and returns it.
    /// </summary>
    public class ProtobufObjectValueWrapperFactory : IProtobufObjectValueWrapperFactory
    {
        #region Private fields

        /// <summary>
        /// Flag if ProtoBuf has been initialized or not.
        /// </summary>
        private static bool _protobufInitializationDone;

        /// <summary>
        /// Logger.
        /// </summary>
        private NLog.ILogger _logger;

        #endregion

        #region Constructors

        /// <summary>
        /// <see cref="ProtobufObjectValueWrapperFactory"/> static constructor.
        /// </summary>
        static ProtobufObjectValueWrapperFactory()
        {
            // Only do this once.
            if (_protobufInitializationDone)
            {
                return;
            }
            _protobufInitializationDone = true;

            // Add manually known inheriting classes.
            MetaType interfaceType = RuntimeTypeModel.Default.Add(typeof(IProtobufObjectValueWrapper), true);
            // The interface and the base class must both be in the default model before AddSubType
            // links them. Sub-type tag 1 lets a wrapper serialized through the interface come back
            // as an ObjectValueWrapper.
            RuntimeTypeModel.Default.Add(typeof(ObjectValueWrapper), true);
            interfaceType.AddSubType(1, typeof(ObjectValueWrapper));

            // Automatically find properties, set IDs, et cetera.
            ProtoBuf.Serializer.PrepareSerializer<IProtobufObjectValueWrapper>();
            // Serializers are prepared up front so the first Serialize or Deserialize call does
            // not pay the setup cost.
            ProtoBuf.Serializer.PrepareSerializer<ObjectValueWrapper>();
        }

        /// <summary>
        /// <see cref="ProtobufObjectValueWrapperFactory"/> constructor.
        /// </summary>
        /// <param name="logger"></param>
        public ProtobufObjectValueWrapperFactory(NLog.ILogger logger)
        {
            _logger = logger;
        }

        #endregion

        #region IProtobufObjectValueWrapperFactory implementation

        /// <summary>
        /// Create the appropriate <see cref="IProtobufObjectValueWrapper"/> for the specific value.
        /// </summary>
        /// <param name="value">Value for which to create the according <see cref="IProtobufObjectValueWrapper"/>.</param>
        /// <returns>Appropriate <see cref="IProtobufObjectValueWrapper"/>, a null value wrapper if the value is null, or null if no wrapper for the specific type was found.</returns>
        public IProtobufObjectValueWrapper CreateObjectValueWrapper(object value)
        {
            // Value can be null if it's only an UPDATE.
            if (value == null)
            {
                // A null value still gets a wrapper rather than null, so an update without a value
                // can be sent.
                return new NullValueWrapper();
            }

            IProtobufObjectValueWrapper wrapper;
            // Cases are tested top to bottom. Bitmap derives from Image, so it must stay above the
            // general Image case or every Bitmap would get an ImageValueWrapper.
            switch (value)
            {
                case Bitmap _:
                    wrapper = new BitmapValueWrapper();
                    break;
                case DevExpress.Utils.Svg.SvgImage _:
                    wrapper = new SvgImageValueWrapper();
                    break;
                case System.Drawing.Image _:
                    wrapper = new ImageValueWrapper();
                    break;
                // Type patterns on generic types match only these exact type arguments; other
                // element types fall through to default.
                case Atom.Core.ListCloneable<GpsLight> _:
                    wrapper = new ListCloneableGpsLightValueWrapper();
                    break;
                case string _:
                    wrapper = new StringValueWrapper();
                    break;
                case Tuple<string, string> _:
                    wrapper = new TupleStringStringValueWrapper();
                    break;
                case Tuple<byte[], byte[]> _:
                    wrapper = new TupleByteByteValueWrapper();
                    break;
                default:
                    wrapper = null;
                    break;
            }


            // An unsupported type is logged and returned as null, so callers must handle a null
            // wrapper.
            if (wrapper == null)
            {
                _logger.Warn("Unable to find the ObjectValueWrapper for type " + value.GetType().FullName);
            }
            else
            {
                // Assigning Value lets each wrapper convert the object into its serialized
                // TypedValue.
                wrapper.Value = value;
            }
            return wrapper;
        }

        #endregion
    }
}

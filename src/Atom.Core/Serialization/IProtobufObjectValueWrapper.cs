namespace Atom.Core.Serialization
{
    /// <summary>
    /// Carries a value of a type protobuf cannot write by itself (image, tuple...) in a form it can.
    /// </summary>
    public interface IProtobufObjectValueWrapper
    {
        object Value { get; set; }
    }

    /// <summary>
    /// Gives the wrapper suited to a value, or null when its type is not supported.
    /// </summary>
    public interface IProtobufObjectValueWrapperFactory
    {
        IProtobufObjectValueWrapper CreateObjectValueWrapper(object value);
    }
}

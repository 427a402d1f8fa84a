namespace MeldeMex
{
    /// <summary>
    /// A value that writes itself: inside its `{ ... }` block it calls serializer.serialize(x, state)
    /// for each object it saves, and reads them back with deserializer.deserialize(x, state).
    /// </summary>
    public interface SelfSerializable
    {
        void serialize(Serializer serializer, SerializerState serializerState);
        void deserialize(Deserializer deserializer, DeserializerState deserializerState);
    }
}

namespace MeldeMex
{
    /// <summary>
    /// Passed through to SelfSerializable.deserialize; it carries nothing yet.
    /// </summary>
    public class DeserializerState
    {
    }
}

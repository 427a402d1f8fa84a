namespace MeldeMex
{
    /// <summary>
    /// Passed through to SelfSerializable.serialize; it carries nothing yet.
    /// </summary>
    public class SerializerState
    {
    }
}

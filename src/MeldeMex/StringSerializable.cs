namespace MeldeMex
{
    /// <summary>
    /// A value saved as the quoted string of toString and read back through fromString.
    /// </summary>
    public interface StringSerializable
    {
        string toString();
        void fromString(string str);
    }
}

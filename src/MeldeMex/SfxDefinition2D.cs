namespace MeldeMex
{
    /// <summary>
    /// Plain stand-in (no sound is mixed or played here): a sound heard the same everywhere, as
    /// GUI clicks are.
    /// </summary>
    public class SfxDefinition2D
    {
        public bool Loop;
    }
}

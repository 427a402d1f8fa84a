namespace MeldeMex
{
    /// <summary>
    /// Plain stand-in (no sound is mixed or played here): a sound placed in the world, as the
    /// weather's ambience and thunder are.
    /// </summary>
    public class SfxDefinitionAmbient
    {
        public bool Loop;
    }
}

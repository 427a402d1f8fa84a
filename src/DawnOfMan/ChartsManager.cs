using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Plain stand-in: the statistics charts are not part of this build's interface.
    /// </summary>
    public class ChartsManager : TransientSingleton<ChartsManager>
    {
        public void init()
        {
        }

        public void tick(float timeStep)
        {
        }
    }
}

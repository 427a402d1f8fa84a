using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Plain stand-in: the primal vision view (a highlighted look at the world) is rendering and
    /// never switched on here.
    /// </summary>
    public class PrimalVisionManager : TransientSingleton<PrimalVisionManager>
    {
        public bool isEnabled()
        {
            return false;
        }

        public void update(float timeStep)
        {
        }
    }
}

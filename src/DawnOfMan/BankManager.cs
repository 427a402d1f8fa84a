using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// Plain stand-in: the banks of rivers and lakes. The shipped terrain has no water, so there
    /// are no banks and findNearest finds none.
    /// </summary>
    public class BankManager : TransientSingleton<BankManager>
    {
        public Bank findNearest(Vector3 position)
        {
            return null;
        }

        public void init()
        {
        }

        public void tick(float timeStep)
        {
        }
    }

    public class Bank
    {
        private Vector3 mPosition;

        public Vector3? getPosition()
        {
            return mPosition;
        }
    }
}

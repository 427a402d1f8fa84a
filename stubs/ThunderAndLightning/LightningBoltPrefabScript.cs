// Plain stand-in for the third-party lightning script (DigitalRuby.ThunderAndLightning): it keeps its
// two end points and draws nothing.
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    public class LightningBoltPrefabScript : MonoBehaviour
    {
        public GameObject Source;

        public GameObject Destination;
    }
}

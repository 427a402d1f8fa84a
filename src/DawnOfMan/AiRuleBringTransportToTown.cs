using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// A resident pulling a transport farther from the settlement than TansportSearchRadius walks it
    /// back.
    /// </summary>
    public class AiRuleBringTransportToTown : AiRule
    {
        public override bool update(Being being, float timeStep)
        {
            Vector3 offset = SettlementManager.CurrentInstance.getSettlementPositon() - being.getPosition();
            offset.y = 0f;
            if (!(being.getAttachedTo() is Transport) || offset.magnitude <= GameplayConstants.TansportSearchRadius)
            {
                return false;
            }
            goTo(being, SettlementManager.CurrentInstance.getSettlementPositon(), GameplayConstants.TansportSearchRadius, timeStep);
            return true;
        }
    }
}

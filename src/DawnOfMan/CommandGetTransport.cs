namespace DawnOfMan
{
    /// <summary>
    /// Carries out the player's command to get a transport (Selection): the resident walks to it and,
    /// while it can still take a human, takes it and pulls it from then on.
    /// </summary>
    public class CommandGetTransport : AiRule
    {
        public override bool update(Being being, float timeStep)
        {
            Resident resident = (Resident)being;
            Transport transport = resident.getCommandTarget() as Transport;
            if (transport == null)
            {
                return false;
            }
            if (!transport.canAttachHuman())
            {
                resident.setCommandTarget(null);
                return false;
            }
            if (goTo(being, transport.getTargetingPosition(), transport.getTargetDistance(), timeStep))
            {
                transport.attachHuman(resident);
                resident.setCommandTarget(null);
            }
            return true;
        }
    }
}

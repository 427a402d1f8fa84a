using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Scenario data that names something the game does not have.
    /// </summary>
    public class ScenarioDefinitionError : GameException
    {
        public ScenarioDefinitionError(string message) : base(message)
        {
        }
    }
}

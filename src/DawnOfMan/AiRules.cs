/*
 * Declares AI rule and command classes that add nothing to AiRule: each body is empty. The
 * constructors that take a ResourceAttribute or TaskType ignore the argument and keep nothing, so
 * all behaviour comes from AiRule itself.
 */
namespace DawnOfMan
{
    // Plain stand-ins: the AI rules and player commands below are constructed by the beings'
    // createAiRules but do nothing; a rule list skips them (AiRule.update returns false).

    public class AiRuleCelebrate : AiRule
    {
    }

    public class AiRuleDrinkAlcohol : AiRule
    {
    }

    public class AiRuleGoGetBetterItems : AiRule
    {
    }

    public class AiRuleGoGetOutfit : AiRule
    {
    }

    public class AiRuleGoGetTransport : AiRule
    {
    }

    public class AiRuleGoGetWeapons : AiRule
    {
        /// <summary>
        /// The attribute is dropped, so instances built with different attributes are alike.
        /// </summary>
        public AiRuleGoGetWeapons(ResourceAttribute attribute)
        {
        }
    }

    public class AiRuleGoReturnWarmOutfit : AiRule
    {
    }

    public class AiRuleRest : AiRule
    {
    }

    public class AiRuleTaskDeliverResource : AiRule
    {
    }

    public class AiRuleTaskFinalize : AiRule
    {
        /// <summary>
        /// The task type is not stored.
        /// </summary>
        public AiRuleTaskFinalize(TaskType taskType)
        {
        }
    }

    public class AiRuleTaskGetResource : AiRule
    {
    }

    public class AiRuleTaskGetTool : AiRule
    {
    }

    public class AiRuleTaskMeetup : AiRule
    {
        public AiRuleTaskMeetup(TaskType taskType)
        {
        }
    }

    public class AiRuleTraderUnclip : AiRule
    {
    }

    public class AiRuleWander : AiRule
    {
    }

    public class CommandAttack : AiRule
    {
    }

    public class CommandEnterStructure : AiRule
    {
    }

    public class CommandPickUpResource : AiRule
    {
    }
}

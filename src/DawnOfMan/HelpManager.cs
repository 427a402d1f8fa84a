/*
 * Builds the help data once from the loaded entity types. It creates a main "help" topic with one
 * link group, then adds a topic for each type and links that topic from the group by id.
 */
using System.Collections.Generic;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// The help: a main topic linking one topic per entity type (title its name, text the string
    /// "&lt;id&gt;_description" where there is one).
    /// </summary>
    public class HelpManager : TransientSingleton<HelpManager>
    {
        private HelpData mHelpData = new HelpData();

        public void init(EntityTypeManager entityTypeManager)
        {
            HelpTopic mainTopic = new HelpTopic("help", StringList.get("help"), StringList.get("help_description"), null, null);
            HelpLinkGroup linkGroup = new HelpLinkGroup("help_entity_types");
            mainTopic.addLinkGroup(linkGroup);
            mHelpData.setMainTopic(mainTopic);

            List<EntityType> entityTypes = entityTypeManager.getTypeEntities<EntityType>();
            // Topics and links follow the order getTypeEntities returns, so the help list keeps
            // that order.
            for (int i = 0; i < entityTypes.Count; i++)
            {
                string id = entityTypes[i].getId();
                // exists is checked first, so get is called only for a string that is there, and a
                // type without one gets empty text.
                string description = StringList.exists(id + "_description") ? StringList.get(id + "_description") : string.Empty;
                mHelpData.addTopic(new HelpTopic(id, entityTypes[i].getName(), description, null, entityTypes[i].getIcon()));
                linkGroup.addLink(id);
            }
        }

        public HelpData getHelpData()
        {
            return mHelpData;
        }
    }
}

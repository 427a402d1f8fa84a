/*
 * A neutral human whose only AI rule walks it to the settlement; on arrival it is morphed into a
 * Resident, which is spawned, registered with the knowledge manager and announced in the message
 * log.
 */
using UnityEngine;
using MeldeMex;

namespace DawnOfMan
{
	public class Migrant : Human
	{
		public Migrant()
		{
			mSaveState.Team = Team.Neutral;
		}

		public override void createAiRules (AiRuleList ruleList)
		{
			ruleList.add (new AiRuleGoSettlement ());
		}
		
		public override string getAiRuleId ()
		{
			return "Migrants";
		}
		
		public override OutfitColors getOutfitColors ()
		{	
			return getOutfitColorSet ().Migrant;
		}

		public override void onArrivedSettlement ()
		{
			// The Migrant is replaced by a Resident built from it, and the calls after this one
			// act on that resident, not on this.
			Resident resident = EntityManager.CurrentInstance.morphBeing <Resident>(this);
			resident.onSpawn ();
			KnowledgeManager.CurrentInstance.onNewResident (resident);
			MessageLog.CurrentInstance.add (StringList.get ("message_new_migrant"), getIcon (), resident.getPosition (), MessageFlags.Condensable);
		}

		public override bool canHaveSlots ()
		{
			return false;
		}

		public override bool hasStat (StatType statType)
		{
			return statType == StatType.Health;
		}
	}
}

/*
 * The player's settler. It tracks per-structure morale cooldowns, holds a command target, lists
 * its AI rules, adds a tools warning, announces births and deaths, and starts butcher tasks.
 * Cooldowns are added by structure type, counted down in tick and removed once expired, so
 * hasMoraleCooldown reports whether any entry for that type is still running. A death lowers the
 * morale of nearby residents, and messages for old-age deaths and births are skipped once the
 * settlement has more than 50 residents.
 */
using System.Collections.Generic;
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
	public class Resident : Human
	{
		public class ResidentSaveState
		{
			public List<StructureMoraleCooldown> MoraleCooldowns = new List<StructureMoraleCooldown> ();
		}

		private ResidentSaveState mResidentSaveState = new ResidentSaveState ();
		private PhysicalEntity mCommandTarget;

		public Resident ()
		{
			// Links the cooldown list into the human save state as its derived state.
			mHumanSaveState.DerivedState = mResidentSaveState;
		}

		/// <summary>
		/// Morale restore cooldowns count down and are dropped when done.
		/// </summary>
		public override void tick (float timeStep)
		{
			base.tick (timeStep);
			List<StructureMoraleCooldown> cooldowns = mResidentSaveState.MoraleCooldowns;
			// Walking the list backwards lets RemoveAt drop an expired entry without skipping the
			// entry after it.
			for (int i = cooldowns.Count - 1; i >= 0; i--) {
				if (cooldowns [i].update (timeStep)) {
					cooldowns.RemoveAt (i);
				}
			}
		}

		public bool hasMoraleCooldown (StructureType structureType)
		{
			for (int i = 0; i < mResidentSaveState.MoraleCooldowns.Count; i++) {
				if (mResidentSaveState.MoraleCooldowns [i].getStructureType () == structureType) {
					return true;
				}
			}
			return false;
		}

		public void addMoraleCooldown (StructureType structureType)
		{
			// Adds a new entry even when one for the same type already exists; hasMoraleCooldown
			// then stays true until every such entry has expired.
			mResidentSaveState.MoraleCooldowns.Add (new StructureMoraleCooldown (structureType));
		}

		/// <summary>
		/// What the player's command sends the resident to (Selection); the Command rules carry it
		/// out, and the resident's chores wait meanwhile.
		/// </summary>
		public PhysicalEntity getCommandTarget ()
		{
			return mCommandTarget;
		}

		public void setCommandTarget (PhysicalEntity target)
		{
			mCommandTarget = target;
		}
		
		/// <summary>
		/// Returns true when hydration or nutrition is at its minimum, morale is below 0.5, or
		/// health is anything short of full. For example, morale 0.6 with health one point below
		/// max still returns true.
		/// </summary>
		public bool anyMinStats ()
		{
			if (getHydration ().isMin ()) {
				return true;
			}
			
			if (getNutrition ().isMin ()) {
				return true;
			}
			
			if (getMorale ().getValue () < 0.5f) {
				return true;
			}
			
			if (!getHealth ().isMax ()) {
				return true;
			}

			return false;
		}
		
		public override OutfitColors getOutfitColors ()
		{
			return getOutfitColorSet().Resident;
		}

		public override void createAiRules (AiRuleList ruleList)
		{
			// Drink, Eat and GoGetResourceToEat are each added twice, with 0.25 early and 1 later.
			// TaskMeetup and TaskFinalize are also added twice, with DirectOnly early and All
			// later, and the Command rules come last.
			ruleList.add (new AiRuleCombat ());
			ruleList.add (new AiRuleTaskMeetup (TaskType.DirectOnly));
			ruleList.add (new AiRuleTaskFinalize (TaskType.DirectOnly));
			ruleList.add (new AiRuleDrink (0.25f));
			ruleList.add (new AiRuleEat (0.25f));
			ruleList.add (new AiRuleGoGetResourceToEat (0.25f));
			ruleList.add (new AiRuleGoGetWeapons (ResourceAttribute.Fighting));
			ruleList.add (new AiRuleGoGetWeapons (ResourceAttribute.Hunting));
			ruleList.add (new AiRuleCombatPositions());
			ruleList.add (new AiRuleCelebrate ());
			ruleList.add (new AiRuleGoGetOutfit ());
			ruleList.add (new AiRuleDrink (1f));
			ruleList.add (new AiRuleShelter ());
			ruleList.add (new AiRuleEat (1f));
			ruleList.add (new AiRuleRest ());
			ruleList.add (new AiRuleGoGetResourceToEat (1f));
			ruleList.add (new AiRuleGoReturnWarmOutfit ());
			ruleList.add (new AiRuleDrinkAlcohol ());
			ruleList.add (new AiRuleRecoverMorale ());
			ruleList.add (new AiRuleGoGetDefaultItems ());
			ruleList.add (new AiRuleTaskMeetup (TaskType.All));
			ruleList.add (new AiRuleTaskGetTool ());
			ruleList.add (new AiRuleTaskFinalize (TaskType.All));
			ruleList.add (new AiRuleTaskGetResource ());
			ruleList.add (new AiRuleTaskDeliverResource ());
			ruleList.add (new AiRuleGoGetBetterItems ());
			ruleList.add (new AiRuleBringTransportToTown ());
			ruleList.add (new AiRuleGoGetTransport ());
			ruleList.add (new AiRuleGoGetResourceToStore ());
			ruleList.add (new AiRuleGoStoreResource ());
			ruleList.add (new AiRuleWander ());
			ruleList.add (new CommandAttack ());
			ruleList.add (new CommandEnterStructure ());
			ruleList.add (new CommandPickUpResource ());
			ruleList.add (new CommandGetTransport ());
		}
		
		public override string getAiRuleId ()
		{
			return "Residents";
		}
		
		protected override WarningSign calculateWarningSign (ref Color color)
		{
			WarningSign sign = base.calculateWarningSign (ref color);
			
			// The tools warning, in yellow, is shown only when the base found no sign (Count), the
			// resident is alive with Age above zero, and it carries no tool.
			if (isAlive () && sign == WarningSign.Count && mBeingSaveState.Age > 0 && !containsAny (EntityFlags.Tool)) {
				sign = WarningSign.Tools;
				color = GuiSettings.Instance.BarYellow;
			}

			return sign;
		}
		
		public override void onDeath (DeathType deathType, Being attacker)
		{
			base.onDeath (deathType, attacker);
		
			clearTask ();

			// Old-age deaths are reported only while there are at most 50 residents, and other
			// causes are always reported. With 60 residents an old-age death is silent, while a
			// kill is logged.
			if (deathType != DeathType.OldAge || EntityManager.CurrentInstance.getResidentCount () <= 50) {
				string type = Util.camelCaseToLowerCase (deathType.ToString ());
				// The message key is built from the death type's name; the resident's name is
				// passed along with the attacker's name, or an empty string when there is no
				// attacker.
				string msg = StringList.get ("message_death_" + type, getName (), attacker != null ? attacker.getName () : string.Empty);
				string log = StringList.get ("message_humans_death_" + type);
				MessageLog.CurrentInstance.add (msg, log, GlobalResources.getIcon (Icon.Death), getIcon (), getPosition (), MessageFlags.Negative | MessageFlags.Condensable);
			}
			
			EntityManager.CurrentInstance.offsetResidentMorale (getPosition (), GameplayConstants.MoraleDeathDecayRadius, -GameplayConstants.MoraleDeathDecay);
		}
		
		public override void onBirth ()
		{
			KnowledgeManager.CurrentInstance.onNewResident (this);
			GameStatsManager.CurrentInstance.incrementStat (GameStat.HumanBirths, 1);
			
			if (EntityManager.CurrentInstance.getResidentCount() <= 50) {
				MessageLog.CurrentInstance.add (StringList.get ("message_new_human_birth"), getIcon (), (Texture2D)null, this, MessageFlags.Condensable);
			}
		}

		public void addButcherTask (Animal targetAnimal)
		{
			if (targetAnimal != null) {
				TaskManager taskManager = TaskManager.CurrentInstance;
				TaskTarget target = new TaskTarget (targetAnimal);

				// Nothing happens if a butcher task already targets this animal.
				if (!taskManager.anyTasksTargeting <TaskButcher> (target)) {
					//Cache the current performers, if any
					EntityList <Human> currentPerformers = null;
					Task currentTask = getTask ();

					if (currentTask != null) {
						// The performers are copied before cancelTasks runs, so the list survives
						// the cancelling of tasks on the target.
						currentPerformers = new EntityList <Human> (currentTask.getPerformers ());
					}

					//Cancel previous tasks on the same target
					taskManager.cancelTasks (target);
				
					TaskButcher taskButcher = taskManager.createEntityTask <TaskButcher> (targetAnimal);
					int maxPerformers = taskButcher.getMaxPerformers ();
					int performerCount = 0;

					if (currentPerformers != null) {
						for (int performerIndex = 0; performerIndex < currentPerformers.Count; performerIndex++) {
							Human entity = currentPerformers [performerIndex];

							// Only performers with a butchering tool and no task after the cancel
							// join the new task, up to its maximum performer count; the active,
							// living ones are also passed to setIdle.
							if (entity != null && entity.hasTool (ResourceAttribute.Butchering, false) && entity.getTask () == null) {
								entity.setTask (taskButcher);

								if (entity.isActive () && entity.isAlive ()) {
									entity.setIdle (AnimationType.Count, 0);
								}
							
								performerCount++;
							
								if (performerCount >= maxPerformers) {
									break;
								}
							}
						}
					}
				}
			}
		}
		
		protected override bool canDecayStats ()
		{
			// Stats do not decay while the resident is recovering.
			return !isRecovering ();
		}
		
		public override bool canGetPregnant ()
		{
			return EntityManager.CurrentInstance.hasResidentCapacity ();
		}
	
		public override bool canGiveBirth ()
		{
			// Giving birth waits until the resident is not active.
			return !isActive ();
		}
	}
}

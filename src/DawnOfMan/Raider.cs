/*
 * A hostile human with combat, approach and attack rules that tracks two penalties, one raised by
 * each wall attack and one by each gate attack. Each attack adds 25, and every tick subtracts the
 * time step with a floor of zero, so one attack's penalty is gone after 25 units of time. Its
 * death shifts resident morale and can make residents victorious.
 */
using UnityEngine;
using MeldeMex;

namespace DawnOfMan
{
	public class Raider : Human
	{
		private const float PenaltyPerWall = 25;
		private const float PenaltyPerGate = 25;
		
		public class RaiderSaveState
		{
			public float WallDistancePenalty;
			public float GateDistancePenalty;
		}
		
		private RaiderSaveState mRaiderSaveState = new RaiderSaveState ();

		public Raider ()
		{
			// Links the raider fields into the human save state as its derived state.
			mHumanSaveState.DerivedState = mRaiderSaveState;
			mSaveState.Team = Team.Hostile;
		}
		
		public override void tick (float timeStep)
		{
			base.tick (timeStep);
			
			// The penalty decays by one timestep per tick down to zero.
			mRaiderSaveState.WallDistancePenalty = Mathf.Max (0f, mRaiderSaveState.WallDistancePenalty - timeStep);
			mRaiderSaveState.GateDistancePenalty = Mathf.Max (0f, mRaiderSaveState.GateDistancePenalty - timeStep);
		}
		
		public override OutfitColors getOutfitColors ()
		{
			return getOutfitColorSet().Raider;
		}
		
		public override string getAiRuleId ()
		{
			return "Raiders";
		}

		public override void createAiRules (AiRuleList ruleList)
		{
			ruleList.add (new AiRuleRaiderCombat ());
			ruleList.add (new AiRuleRaiderApproachSettlement ());
			ruleList.add (new AiRuleRaiderAttackSettlement ());
		}
		
		public override bool hasStat (StatType statType)
		{
			return statType == StatType.Health || statType == StatType.Stamina;
		}
		
		public override void onDeath (DeathType deathType, Being attacker)
		{
			// Worn clothing is destroyed before base.onDeath runs.
			PhysicalEntity clothing = findItem (EntityFlags.Clothing);

			if (clothing != null) {
				EntityManager.CurrentInstance.destroyPhysicalEntity (clothing);
			}
			
			base.onDeath (deathType, attacker);

			KnowledgeManager.CurrentInstance.onRaiderKilled (this);
			
			EntityManager entityManager = EntityManager.CurrentInstance;
			
			// This count is taken after base.onDeath has run; when no hostile humans are left
			// alive, residents near this spot are set victorious with 30.
			if (entityManager.getAliveHumanCount (Team.Hostile) == 0) {
				entityManager.setResidentVictorious (getPosition (), 30);
			}

			// Residents within the recovery radius gain the kill morale bonus on every raider
			// death, whether or not it was the last raider.
			entityManager.offsetResidentMorale (getPosition (), GameplayConstants.MoraleKillRecoveryRadius, GameplayConstants.MoraleKillRecovery);
		}
		
		public float getWallDistancePenalty ()
		{
			return mRaiderSaveState.WallDistancePenalty;
		}
		
		public float getGateDistancePenalty ()
		{
			return mRaiderSaveState.GateDistancePenalty;
		}
		
		public void onWallAttacked ()
		{
			mRaiderSaveState.WallDistancePenalty += PenaltyPerWall;
		}
		
		public void onGateAttacked ()
		{
			mRaiderSaveState.GateDistancePenalty += PenaltyPerGate;
		}
	}
}

/*
 * A neutral trader that walks to the settlement, waits idle for a trade and then leaves for the
 * spot where it spawned. A trader with a ParentTrader is a follower: its done state, products and
 * move speed come from the parent, and only the parent announces arrival, shows the warning and
 * opens the trade panel. Products are rolled once, on the first request, from tradeable resources,
 * one domesticated animal and possibly one tech. A trader is marked done by a completed trade or
 * by staying idle longer than TraderWaitTime.
 */
using UnityEngine;
using MeldeMex;
using System.Collections.Generic;

namespace DawnOfMan
{
	public class Trader : Human
	{
		public class TraderSaveState
		{
			public EntityRef <Trader> ParentTrader = new EntityRef<Trader> ();
			public bool Done;
			public EntityAmounts Products;
			public float IdleTime;
			public Vector3 LeavePosition;
			public Commission Commission;
			public EntityTypeRef <ResourceType> EquivalentOutfit;
		}

		private TraderSaveState mTraderSaveState = new TraderSaveState ();
		
		/// <summary>
		/// Indexed by the Commission value, so a commission at index 1 gives 0.4.
		/// </summary>
		private static readonly float[] CommissionValues =  {
			0.3f,
			0.4f,
			0.5f
		};

		public Trader ()
		{
			mSaveState.Team = Team.Neutral;
			mHumanSaveState.DerivedState = mTraderSaveState;
		}

		public override void initState (int entityId, EntityType entityType, EntityParameters parameters)
		{
			base.initState (entityId, entityType, parameters);
			
			// The spawn position is kept as the place to leave to.
			mTraderSaveState.LeavePosition = parameters.getPosition ();
			// range(0, 3) picks one of the three entries in CommissionValues.
			mTraderSaveState.Commission = (Commission)RandomGenerator.Instance.range (0, 3);
		}
		
		public override void createAiRules (AiRuleList ruleList)
		{
			ruleList.add (new AiRuleLeave ());
			ruleList.add (new AiRuleGoSettlement ());
			ruleList.add (new AiRuleTraderUnclip ());
		}
		
		public override string getSubtitle ()
		{
			return StringList.get ("trader");
		}
		
		public override string getAiRuleId ()
		{
			return "Traders";
		}
		
		public override OutfitColors getOutfitColors ()
		{
			return getOutfitColorSet ().Trader;
		}

		protected override OutfitColorSet getOutfitColorSet ()
		{
			// Relies on getModel having set EquivalentOutfit. The outfit's own color set is used
			// when it has one; otherwise the human type's set for that outfit's era is used.
			OutfitColorSet outfitColorSet = mTraderSaveState.EquivalentOutfit.Value.getOutfitColorSet ();
			
			if (outfitColorSet != null) {
				return outfitColorSet;
			}
			
			return getHumanType ().getOutfitColorSet (mTraderSaveState.EquivalentOutfit.Value.getOutfitEra ());
		}
		
		public bool isDone ()
		{
			if (mTraderSaveState.ParentTrader.Value != null) {
				// A follower reads the parent's Done flag, so the whole group finishes together.
				return mTraderSaveState.ParentTrader.Value.mTraderSaveState.Done;
			}

			return mTraderSaveState.Done;
		}

		public Vector3 getLeavePosition ()
		{
			return mTraderSaveState.LeavePosition;
		}

		public override bool canHaveSlots ()
		{
			return false;
		}

		public override void tick (float timeStep)
		{
			base.tick (timeStep);
			
			if (isIdle ()) {
				// Idle time only grows here; once it passes TraderWaitTime, done runs on every
				// idle tick after that.
				mTraderSaveState.IdleTime += timeStep;
				
				if (mTraderSaveState.IdleTime > GameplayConstants.TraderWaitTime) {
					done ();
				}
			}
		}
		
		public override GameObject getModel ()
		{
			string outfitType;
			
			// Metal Age traders wear wool or linen and all others wear skins or leather, with the
			// cold variant chosen when the temperature is below ColdTemperature.
			if (KnowledgeManager.CurrentInstance.getSuperEra () == SuperEra.MetalAge) {
				if (SeasonManager.CurrentInstance.getTemperature () < GameplayConstants.ColdTemperature) {
					outfitType = "wool_outfit";	
				} else {
					outfitType = "linen_outfit";
				}
			} else {
				if (SeasonManager.CurrentInstance.getTemperature () < GameplayConstants.ColdTemperature) {
					outfitType = "skins_outfit";
				} else {
					outfitType = "leather_outfit";
				}
			}
			
			// Records the chosen outfit so that getOutfitColorSet matches the model being worn.
			mTraderSaveState.EquivalentOutfit = new EntityTypeRef<ResourceType> (EntityTypeManager.CurrentInstance.findById (outfitType));
			
			// The model variant name is the outfit id, camel-cased, with "Outfit" removed.
			return getHumanType ().getModel (mBeingSaveState.Age, mBeingSaveState.Gender, Util.lowerCaseToCamelCase (mTraderSaveState.EquivalentOutfit.getId ()).Replace ("Outfit", string.Empty));
		}

		public override void onArrivedSettlement ()
		{
			// Only a main trader posts the arrival message, so a group is announced once.
			if (mTraderSaveState.ParentTrader.Value == null) {
				MessageLog.CurrentInstance.add (StringList.get ("trader_arrived"), GlobalResources.getIcon (Icon.Trade), getIcon (), this, MessageFlags.Important);
			}
		}
		
		public override bool hasStat (StatType statType)
		{
			return statType == StatType.Health;
		}
		
		public override void onSelected ()
		{
			// Clicking opens the main trader's trade panel, but only outside primal vision, only
			// while both this trader and the main one are idle, and only if the main one is not
			// done.
			if (!PrimalVisionManager.CurrentInstance.isEnabled() && isIdle ()) {
				Trader mainTrader = mTraderSaveState.ParentTrader.Value;
				
				if (mainTrader == null) {
					mainTrader = this;
				}
				
				if (mainTrader.isIdle () && !mainTrader.isDone ()) {
					GameGuiManager.CurrentInstance.requestShowTradePanel (mainTrader);
				}
			}
		}
		
		public EntityAmounts getTradeProducts ()
		{
			Trader mainTrader = mTraderSaveState.ParentTrader.Value;
			
			// Followers return the parent's list, which is computed once and cached in Products.
			if (mainTrader != null) {
				return mainTrader.getTradeProducts ();
			}
			
			if (mTraderSaveState.Products == null) {
				mTraderSaveState.Products = calculateTradeAmounts ();
			}
			
			return mTraderSaveState.Products;
		}
		
		private EntityAmounts calculateTradeAmounts ()
		{
			EntityAmounts products = new EntityAmounts ();

			addResourceProducts (products);
			addAnimalProducts (products);
			
			// Tech offers are added only when knowledge is enabled.
			if (KnowledgeManager.CurrentInstance.isKnowledgeEnabled ()) {
				addTechProducts (products);
			}

			return products;
		}
		
		private void addResourceProducts (EntityAmounts amounts)
		{
			RandomGenerator randomGenerator = RandomGenerator.Instance;
			Era currentEra = KnowledgeManager.CurrentInstance.getEra ();
			List <EntityType> resourceTypes = EntityTypeManager.CurrentInstance.getTypeEntities<ResourceType> ();
			List <ResourceType> possibleProducts = new List <ResourceType> ();
		
			for (int resourceTypeIndex = 0; resourceTypeIndex < resourceTypes.Count; resourceTypeIndex++) {
				ResourceType resourceType = (ResourceType)resourceTypes [resourceTypeIndex];
				
				if (canTrade (resourceType)) {
					possibleProducts.Add (resourceType);
				}
			}
			
			// Between five and ten random picks are made from the candidates, and the same type
			// can be picked more than once.
			int productAmount = randomGenerator.range (5, 10);
			
			for (int productIndex = 0; productIndex < productAmount; productIndex++) {
				ResourceType productType = possibleProducts [randomGenerator.range (0, possibleProducts.Count)];
				amounts.add (productType, getRandomResourceAmount ());
			}

			//Always add special era exclusive resources
			for (int resourceTypeIndex = 0; resourceTypeIndex < resourceTypes.Count; resourceTypeIndex++) {
				ResourceType resourceType = (ResourceType)resourceTypes [resourceTypeIndex];
				
				// Resources whose forced trader era equals the current era are added on top, even
				// if canTrade rejected them.
				if (resourceType.getForceTraderEra() == currentEra) {
					amounts.add (resourceType, getRandomResourceAmount ());
				}
			}
		}
		
		private int getRandomResourceAmount ()
		{
			RandomGenerator randomGenerator = RandomGenerator.Instance;
			// The upper bound grows with the era's numeric value: era 0 gives range(1, 6), and era
			// 2 gives range(1, 8).
			return randomGenerator.range (1, 6 + (int)KnowledgeManager.CurrentInstance.getEra ());
		}
		
		private bool canTrade (ResourceType resourceType)
		{
			if (!resourceType.isTradeable ()) {
				return false;
			}
			
			Era currentEra = KnowledgeManager.CurrentInstance.getEra ();
		
			if (!resourceType.isValidTradeEra (currentEra)) {
				return false;
			}				
			
			// Resources with an attribute above zero, or in the Metal subcategory, are offered
			// only after the settlement has produced at least 10 of them; with 9 produced, they
			// are excluded.
			if (resourceType.getMaxAttribute () > 0 || resourceType.getSubCategory () == SubCategory.Metal) {
				if (KnowledgeManager.CurrentInstance.getProducedResourceCount (resourceType) < 10) {
					return false;
				}
			}
			
			return true;
		}

		private void addAnimalProducts (EntityAmounts amounts)
		{
			RandomGenerator randomGenerator = RandomGenerator.Instance;
			EntityType stables = EntityTypeConstants.CurrentInstance.getStablesType ();
			
			// Animals are offered only when at least one stables building exists. Even then, a
			// single domesticated type is offered, and only one whose domestication tech is
			// unlocked and that is not flagged Untradeable.
			if (EntityManager.CurrentInstance.getEntityCount (stables) > 0) {
				List <EntityType> animalTypes = EntityTypeManager.CurrentInstance.getTypeEntities<AnimalType> ();
				List <AnimalType> possibleTypes = new List <AnimalType> ();
			
				for (int animalTypeIndex = 0; animalTypeIndex < animalTypes.Count; animalTypeIndex++) {
					AnimalType animalType = (AnimalType)animalTypes [animalTypeIndex];
					TechType techType = animalType.getDomesticationTech ();
				
					if (animalType.getDomesticationTech () != null && EntityManager.CurrentInstance.isTechUnlocked (techType)) {
						AnimalType domesticatedType = animalType.getDomesticatedVariant ();
						
						if (!domesticatedType.hasAnyFlag (EntityFlags.Untradeable)) {
							possibleTypes.Add (domesticatedType);
						}
					}
				}
				
				if (possibleTypes.Count > 0) {
					int typeIndex = randomGenerator.range (0, possibleTypes.Count);
					amounts.add (possibleTypes [typeIndex], randomGenerator.range (1, 6));
				}	
			}
		}
		
		private void addTechProducts (EntityAmounts amounts)
		{
			RandomGenerator randomGenerator = RandomGenerator.Instance;
			Era currentEra = KnowledgeManager.CurrentInstance.getEra ();
			List <EntityType> techTypes = EntityTypeManager.CurrentInstance.getTypeEntities <TechType> ();
			List <TechType> possibleTypes = new List <TechType> ();
			EntityManager entityManager = EntityManager.CurrentInstance;
			
			for (int techTypeIndex = 0; techTypeIndex < techTypes.Count; techTypeIndex++) {
				TechType techType = (TechType)techTypes [techTypeIndex];
			
				// A tech qualifies if its requirements are met, its era is not later than the
				// current one, it is still locked, it is not an era tech, and it needs under 20
				// knowledge.
				if (EntityManager.CurrentInstance.areRequirementsMet (techType) && techType.getEra () <= currentEra &&
					!entityManager.isTechUnlocked (techType) && !techType.hasAnyFlag (EntityFlags.EraTech) && techType.getKnowledgeRequired () < 20) {
					possibleTypes.Add (techType);
				}
			}
			
			// At most one tech is offered, and only when randomBool comes up true.
			if (randomGenerator.randomBool () && possibleTypes.Count > 0) {
				int productIndex = randomGenerator.range (0, possibleTypes.Count);
				amounts.add (possibleTypes [productIndex], 1);
			}
		}
		
		public void onTradeCompleted ()
		{
			done ();
		}
		
		private void done ()
		{
			// Clears this trader as a message log target before marking it done.
			MessageLog.CurrentInstance.clearTarget (this);		
			mTraderSaveState.Done = true;
		}
		
		public void setParentTrader (Trader trader)
		{
			mTraderSaveState.ParentTrader.Value = trader;
		}
		
		public override void onDeath (DeathType deathType, Being attacker)
		{
			// Attachments are destroyed before base.onDeath runs, just as leave destroys them
			// before the trader itself is destroyed.
			destroyAttachments ();
			base.onDeath (deathType, attacker);
		}
		
		public void leave ()
		{
			destroyAttachments ();
			EntityManager.CurrentInstance.destroyPhysicalEntity (this);
		}
		
		private void destroyAttachments ()
		{
			Transport transport = getAttached <Transport> ();
			Animal animal = getAttached <Animal> ();

			if (animal != null) {
				// When an animal is attached, the transport taken is the one attached to the
				// animal, replacing any transport attached to the trader directly.
				transport = animal.getAttached <Transport> ();
				animal.detachAll ();
			}
			
			// Everything is detached before the transport and animal are destroyed.
			detachAll ();
			
			if (transport != null) {
				EntityManager.CurrentInstance.destroyPhysicalEntity (transport);
			}
			
			if (animal != null) {
				EntityManager.CurrentInstance.destroyPhysicalEntity (animal);
			}
		}
		
		protected override WarningSign calculateWarningSign (ref Color color)
		{
			// Only an idle main trader shows the yellow trade warning; every other case returns
			// Count without consulting the base class.
			if (isIdle () && mTraderSaveState.ParentTrader.Value == null) {
				color = GuiSettings.Instance.BarYellow;
				return WarningSign.Trade;
			}
						
			return WarningSign.Count;
		}
		
		public float getCommissionValue ()
		{
			return CommissionValues [(int)mTraderSaveState.Commission];
		}

		public Commission getCommission ()
		{
			return mTraderSaveState.Commission;
		}

		public Trader getParentTrader ()
		{
			return mTraderSaveState.ParentTrader.Value;
		}

		public override float getMoveSpeedFactor ()
		{
			Trader mainTrader = getParentTrader ();

			// Followers move at their parent's speed factor.
			if (mainTrader != null) {
				return mainTrader.getMoveSpeedFactor ();
			}

			return base.getMoveSpeedFactor ();
		}
	}
}

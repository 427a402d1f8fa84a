/*
 * Defines the scenario actions. Each ScenarioAction subclass keeps its settings in a private State
 * object whose field defaults apply until deserialize overwrites them from scenario data. run then
 * pushes those settings into the current instance of one or two game managers, so deserialize must
 * come first for scenario values to take effect. Enum settings that default to Count match no case
 * in run, and each action handles that differently. Several actions throw when a referenced
 * entity, minable or required setting is missing, rather than skipping the step.
 */
using UnityEngine;
using MeldeMex;
using System.Collections.Generic;

namespace DawnOfMan
{
	public class ActionClearGoals : ScenarioAction
	{
		public override void run(Scenario scenario)
		{
			// The action has no settings; run only calls GoalManager.clearGoals.
			TransientSingleton<GoalManager>.CurrentInstance.clearGoals();
		}
	}

	public class ActionClearLocationMarkers : ScenarioAction
	{
		public override void run(Scenario scenario)
		{
			TransientSingleton<MarkerManager>.CurrentInstance.clearLocationMarkers();
		}
	}

	public class ActionClearTrees : ScenarioAction
	{
		/// <summary>
		/// Defaults are a 30-unit radius around the settlement start, because a zero Position means
		/// no position was given.
		/// </summary>
		private class State
		{
			public float Radius = 30f;
			public Vector2 Position = Constants.Vector2Zero;
		}

		private State mState = new State();

		public ActionClearTrees()
		{
		}

		public override void run(Scenario scenario)
		{
			Vector3 position;
			// A Position of exactly (0,0) counts as unset and uses the start location, so the map
			// origin itself cannot be targeted. Any other value, such as (12,5), becomes (12,0,5)
			// passed through GameUtil.floorPosition.
			if(mState.Position == Constants.Vector2Zero)
				position = TransientSingleton<SettlementManager>.CurrentInstance.getStartLocation();
			else
				position = GameUtil.floorPosition(new Vector3(mState.Position.x, 0, mState.Position.y));
			TransientSingleton<TerrainManager>.CurrentInstance.removeTrees(position, mState.Radius);
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			// Replaces the State defaults with the values from the scenario data.
			deserializer.deserialize(mState, deserializerState);
		}
	}

	/// <summary>
	/// Unlike ActionClearLocationMarkers, this action calls clearUiMarkers.
	/// </summary>
	public class ActionClearUiMarkers : ScenarioAction
	{
		public ActionClearUiMarkers()
		{
		}

		public override void run(Scenario scenario)
		{
			TransientSingleton<MarkerManager>.CurrentInstance.clearUiMarkers();
		}
	}

	public class ActionFocusCamera : ScenarioAction
	{
		private class State
		{
			/// <summary>
			/// Count is the default and matches no case in run, so the camera refocuses where it
			/// already is, using only Distance and Rotation.
			/// </summary>
			public FocusCameraLocation Location = FocusCameraLocation.Count;
			public float Distance = 40;
			public string EntityName;
			public float Rotation = 0f;
		}

		private State mState = new State();

		public ActionFocusCamera()
		{
		}

		public override void run(Scenario scenario)
		{
			// The current camera position is the fallback for any Location without a case.
			Vector3 position = TransientSingleton<GameCamera>.CurrentInstance.getPosition();
			switch(mState.Location)
			{
				case FocusCameraLocation.LastMarker:
					position = TransientSingleton<MarkerManager>.CurrentInstance.getLastLocationMarkerPosition();
					break;
				case FocusCameraLocation.MarkerAverage:
					position = TransientSingleton<MarkerManager>.CurrentInstance.getMarkerAveragePosition();
					break;
				case FocusCameraLocation.Entity:
					// The search starts from the camera, so among several entities with this name
					// the one nearest the view is chosen; if none is found, run throws
					// ScenarioDefinitionError.
					PhysicalEntity entity = TransientSingleton<EntityManager>.CurrentInstance.findNearestNamed(TransientSingleton<GameCamera>.CurrentInstance.getPosition(), mState.EntityName);
					if(entity != null)
					{
						position = entity.getPosition();
					}
					else
					{
						throw new ScenarioDefinitionError("Could not find entity to focus camera: " + mState.EntityName);
					}
					break;
			}
			TransientSingleton<GameCamera>.CurrentInstance.focus(position, mState.Distance, mState.Rotation);
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}
	}

	public class ActionHideUi : ScenarioAction
	{
		/// <summary>
		/// These values are passed to hideUI as deserialized; unless the data sets the arrays, they
		/// stay null.
		/// </summary>
		private class State
		{
			public EntityTypeRef<EntityType>[] EntityTypes;
			public BuildableCategory[] BuildableCategories;
			public bool HideDisabledUi;
			public bool HideQuickPanels;
		}

		private State mState = new State();

		public ActionHideUi()
		{
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}

		public override void run(Scenario scenario)
		{
			TransientSingleton<GameGuiManager>.CurrentInstance.hideUI(mState.EntityTypes, mState.BuildableCategories, mState.HideDisabledUi, mState.HideQuickPanels);
		}
	}

	public class ActionModifyLocation : ScenarioAction
	{
		private class State
		{
			/// <summary>
			/// LocationIndex -1 and Modification Count mark unset values; the action only applies
			/// on the scenario location whose index equals LocationIndex.
			/// </summary>
			public int LocationIndex = -1;
			public Vector3 Position = Constants.Vector3Zero;
			public Modification Modification = Modification.Count;
		}

		private State mState = new State();

		public ActionModifyLocation()
		{
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}

		public override void run(Scenario scenario)
		{
			// Reads the location index from the current Scenario instance, not from the scenario
			// argument.
			if(TransientSingleton<Scenario>.CurrentInstance.getLocationIndex() == mState.LocationIndex)
			{
				switch(mState.Modification)
				{
					case Modification.CarveValley:
						// CarveValley turns the navigation node nearest Position from water into
						// shallow water; when no node is found, nothing changes.
						NavigationNode node = TransientSingleton<EntityManager>.CurrentInstance.getNavigationGraph().findNearestAnyNode(mState.Position);
						if(node != null)
						{
							node.removeFlags(NodeFlags.Water);
							node.addFlags(NodeFlags.ShallowWater);
						}
						break;
					default:
						// Reached for Count or any other modification, but only on a matching
						// location.
						throw new System.Exception("Unspecified modification in node ActionModifyLocation");
				}
			}
		}
	}

	public class ActionQuitGame : ScenarioAction
	{
		private class State
		{
			/// <summary>
			/// True by default, so a plain quit also records the scenario as completed.
			/// </summary>
			public bool Success = true;
		}

		private State mState = new State();

		public ActionQuitGame()
		{
		}

		public override void run(Scenario scenario)
		{
			if(mState.Success)
			{
				Profile profile = Singleton<Profile>.Instance;
				// Completion is recorded for this scenario id under the current game mode type,
				// and the profile is saved before the quit request is made.
				profile.completeScenario(TransientSingleton<Scenario>.CurrentInstance.getId(), TransientSingleton<GameModeManager>.CurrentInstance.getGameModeType());
				profile.save();
			}
			TransientSingleton<GameGuiManager>.CurrentInstance.requestQuitGame();
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}
	}

	public class ActionSetAnimalPopulation : ScenarioAction
	{
		private class State
		{
			/// <summary>
			/// The single AnimalType and each entry of AnimalTypes get the same Min, Max and
			/// EraFactors; either, both or neither may be set.
			/// </summary>
			public EntityTypeRef<AnimalType> AnimalType = new EntityTypeRef<AnimalType>();
			public EntityTypeRef<AnimalType>[] AnimalTypes;
			public int Min;
			public int Max;
			public float[] EraFactors;
		}

		private State mState = new State();

		public ActionSetAnimalPopulation()
		{
		}

		public override void run(Scenario scenario)
		{
			// Skipped when the single reference resolves to null.
			if(mState.AnimalType.Value != null)
			{
				TransientSingleton<FaunaManager>.CurrentInstance.setAnimalPopulation(mState.AnimalType.Value, mState.Min, mState.Max, mState.EraFactors);
			}
			if(mState.AnimalTypes != null)
			{
				for(int i=0; i<mState.AnimalTypes.Length; i++)
				{
					TransientSingleton<FaunaManager>.CurrentInstance.setAnimalPopulation(mState.AnimalTypes[i].Value, mState.Min, mState.Max, mState.EraFactors);
				}
			}
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}
	}

	public class ActionSetBirthParameters : ScenarioAction
	{
		private class State
		{
			// Child birth is decreased after this population
			public int DecreaseStartPopulation = 150;
			// Child birth is halved after this population
			public int DecreaseHalfingPopulation = 100;
		}

		private State mState = new State();

		public ActionSetBirthParameters()
		{
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}

		public override void run(Scenario scenario)
		{
			// The two population thresholds are passed in declaration order, start first and then
			// halving.
			TransientSingleton<SettlementManager>.CurrentInstance.setBirthParamaters(mState.DecreaseStartPopulation, mState.DecreaseHalfingPopulation);
		}
	}

	public class ActionSetDiseaseParameters : ScenarioAction
	{
		private class State
		{
			/// <summary>
			/// Defaults are 1.5 game years with 0.5 variance and a 0.5 individual chance; run
			/// passes the resolved Value of each TimeValue, not the TimeValue itself.
			/// </summary>
			public TimeValue Period = new TimeValue(1.5f, TimeUnit.GameYear);
			public TimeValue Variance = new TimeValue(0.5f, TimeUnit.GameYear);
			public float IndividualDiseaseChance = 0.5f;
		}

		private State mState = new State();

		public ActionSetDiseaseParameters()
		{
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}

		public override void run(Scenario scenario)
		{
			TransientSingleton<DiseaseManager>.CurrentInstance.setDiseaseParameters(mState.Period.Value, mState.Variance.Value, mState.IndividualDiseaseChance);
		}
	}

	public class ActionSetFeatureEnabled : ScenarioAction
	{
		private class State
		{
			/// <summary>
			/// Count is the default and matches no case, so without a Feature in the data run does
			/// nothing. Value defaults to false, so data that names only a Feature disables it.
			/// </summary>
			public Feature Feature = Feature.Count;
			public bool Value;
		}

		private State mState = new State();

		public ActionSetFeatureEnabled()
		{
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}

		public override void run(Scenario scenario)
		{
			switch(mState.Feature)
			{
				case Feature.Hints:
					TransientSingleton<HintManager>.CurrentInstance.setEnabled(mState.Value);
					break;
				case Feature.Warnings:
					TransientSingleton<WarningManager>.CurrentInstance.setEnabled(mState.Value);
					break;
				// Knowledge and TechConfirmMessages both go to KnowledgeManager, through different
				// setters.
				case Feature.Knowledge:
					TransientSingleton<KnowledgeManager>.CurrentInstance.setKnowledgeEnabled(mState.Value);
					break;
				case Feature.TameableAnimalSpawn:
					TransientSingleton<FaunaManager>.CurrentInstance.setTameableAnimalSpawn(mState.Value);
					break;
				case Feature.TechConfirmMessages:
					TransientSingleton<KnowledgeManager>.CurrentInstance.setShowTechConfirmMessages(mState.Value);
					break;
			}
		}
	}

	public class ActionSetGameplayFlags : ScenarioAction
	{
		private class State
		{
			public GameplayFlags Flags;
			public EntityTypeRef<AnimalType> ControllableAnimal = new EntityTypeRef<AnimalType>();
		}

		private State mState = new State();

		public ActionSetGameplayFlags()
		{
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}

		public override void run(Scenario scenario)
		{
			// Flags and the controllable animal are set together in one SettlementManager call.
			TransientSingleton<SettlementManager>.CurrentInstance.setGameplayFlags(mState.Flags, mState.ControllableAnimal.Value);
		}
	}

	public class ActionSetGoal : ScenarioAction
	{
		private class State
		{
			public GoalRef Id = new GoalRef();

		}

		private State mState = new State();

		public ActionSetGoal()
		{
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}

		public override void run(Scenario scenario)
		{
			// The goal is set first, so it is already in place when EventManager.onGoalSet is
			// called.
			TransientSingleton<GoalManager>.CurrentInstance.setGoal(mState.Id);
			TransientSingleton<EventManager>.CurrentInstance.onGoalSet();
		}
	}

	public class ActionSetGoalsHint : ScenarioAction
	{
		private class State
		{
			public string Value;

		}

		private State mState = new State();

		public ActionSetGoalsHint()
		{
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}

		public override void run(Scenario scenario)
		{
			// The string is passed to setHintId unchanged and is not checked here.
			TransientSingleton<GoalManager>.CurrentInstance.setHintId(mState.Value);
		}
	}

	public class ActionSetKnowledgeParameters : ScenarioAction
	{
		private class State
		{
			/// <summary>
			/// A multiplier of 1 is passed when the data sets none.
			/// </summary>
			public float TechCostMultiplier = 1f;
		}

		private State mState = new State();

		public ActionSetKnowledgeParameters()
		{
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}

		public override void run(Scenario scenario)
		{
			TransientSingleton<KnowledgeManager>.CurrentInstance.setKnowledgeParameters(mState.TechCostMultiplier);
		}
	}

	public class ActionSetLocationMarker : ScenarioAction
	{
		private class State
		{
			/// <summary>
			/// EntityType serves NearestDetail, NearestMinable and NearestEntity, and WorkAreaId
			/// serves NearestWorkArea. Position serves only the Position type, and Scale goes to
			/// the LocationMarker constructor.
			/// </summary>
			public MarkerType MarkerType;
			public string EntityType;
			public string WorkAreaId;
			public RefPosition RefPosition;
			public GoalRef RequiredGoal = new GoalRef();
			public GoalRef ExcludedGoal = new GoalRef();
			public Vector2 Position = Constants.Vector2Zero;
			public float Scale = 4;
		}

		State mState = new State();

		public ActionSetLocationMarker()
		{
		}

		public override void run(Scenario scenario)
		{
			Vector3? position = null;
			Vector3 refPosition;
			// NearestMarker searches from the last location marker; every other RefPosition value
			// searches from the settlement position.
			if(mState.RefPosition == RefPosition.NearestMarker)
			{
				refPosition = TransientSingleton<MarkerManager>.CurrentInstance.getLastLocationMarkerPosition();
			}
			else
			{
				refPosition = TransientSingleton<SettlementManager>.CurrentInstance.getSettlementPositon();
			}

			switch(mState.MarkerType)
			{
				case MarkerType.NearestBank:
					position = TransientSingleton<BankManager>.CurrentInstance.findNearest(refPosition).getPosition();
					break;
				case MarkerType.NearestDetail:
					// Picks the detail prototype whose ProducedResources starts with EntityType;
					// the last match wins, and no match leaves index 0. For example, with
					// prototypes "stone", "reed_a", "reed_b" and EntityType "reed", index 2 is
					// searched within 100 units.
					int detailIndex = 0;
					DetailPrototypeParameters[] prototypes = TransientSingleton<TerrainManager>.CurrentInstance.getTerrain().getParameters().Details.DetailPrototypes;
					for(int i=0; i<prototypes.Length; i++)
						if(prototypes[i].ProducedResources.StartsWith(mState.EntityType))
							detailIndex = i;
					position = TransientSingleton<TerrainManager>.CurrentInstance.findNearestDetail(refPosition, 100f, detailIndex);
					break;
				case MarkerType.NearestMinable:
					// Among minables within 100 units of the reference point, the one at the
					// smallest straight-line distance is chosen; an empty result throws
					// GameException.
					List<MinableRef> minables = TransientSingleton<TerrainManager>.CurrentInstance.findMinables(refPosition, 100f, mState.EntityType);
					MinableRef nearestMinable = null;
					float nearestMinableDist = float.MaxValue;
					for(int i=0; i<minables.Count; i++)
					{
						float dist = Vector3.Distance(refPosition, minables[i].getPosition());
						if(dist < nearestMinableDist)
						{
							nearestMinable = minables[i];
							nearestMinableDist = dist;
						}
					}
					if(nearestMinable == null)
						throw new GameException("Could not find minable " + mState.EntityType);
					position = nearestMinable.getPosition();
					break;
				case MarkerType.NearestEntity:
					// Takes the entity with that name nearest the reference point; if none is
					// found, run throws.
					PhysicalEntity entity = TransientSingleton<EntityManager>.CurrentInstance.findNearestNamed(refPosition, mState.EntityType);
					if(entity == null)
						throw new GameException("Coult not find entity named " + mState.EntityType);
					position = entity.getPosition();
					break;
				case MarkerType.NearestWorkArea:
					WorkArea workArea = TransientSingleton<TaskManager>.CurrentInstance.findNearestWorkArea(refPosition, mState.WorkAreaId);
					position = workArea.getPosition();
					break;
				case MarkerType.Position:
					// Position (x,y) becomes (x,0,y) passed through GameUtil.floorPosition; unlike
					// in ActionClearTrees, zero is not treated as unset.
					position = GameUtil.floorPosition(new Vector3(mState.Position.x, 0, mState.Position.y));
					break;
			}

			// Stays null only when MarkerType matches no case, and then no marker is placed.
			if(position != null)
			{
				LocationMarker marker = new LocationMarker(position.Value, mState.Scale);
				// The required and excluded goals' Values are attached before MarkerManager
				// receives the marker.
				marker.setRequiredGoal(mState.RequiredGoal.Value);
				marker.setExcludedGoal(mState.ExcludedGoal.Value);
				TransientSingleton<MarkerManager>.CurrentInstance.setLocationMarker(marker);
			}
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}
	}

	public class ActionSetMigrationParameters : ScenarioAction
	{
		private class State
		{
			/// <summary>
			/// Defaults are Min and Max of 1, a Period of one game year, and both population
			/// thresholds at 50.
			/// </summary>
			public int Min = 1;
			public int Max = 1;
			public TimeValue Period = new TimeValue(1f, TimeUnit.GameYear);
			public int DecreaseStartPopulation = 50;
			// Migration is halved after this population
			public int DecreaseHalfingPopulation = 50;
		}

		private State mState = new State();

		public ActionSetMigrationParameters()
		{
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}

		public override void run(Scenario scenario)
		{
			// Period is passed as the TimeValue itself, unlike the disease action, which passes
			// Value.
			TransientSingleton<SettlementManager>.CurrentInstance.setMigrationParameters(mState.Min, mState.Max, mState.Period, mState.DecreaseStartPopulation, mState.DecreaseHalfingPopulation);
		}
	}

	public class ActionSetRaider : ScenarioAction
	{
		private class State
		{
			public Era Era;
			// Hardcore start time
			public TimeValue HardcoreTimer = new TimeValue(float.MaxValue, TimeUnit.Seconds);
			public EntityTypeRef<PhysicalEntityType>[] EntityTypes;
			public int Min = 1;
			public int Max = 1;
			public int[] Mins;
			public int[] Maxes;
			public int ExtraRaiderPerPopulation;
			public TimeValue GracePeriod = new TimeValue(1, TimeUnit.GameYear);
			public TimeValue Period = new TimeValue(1.5f, TimeUnit.GameYear);
			public TimeValue Variance = new TimeValue(0.5f, TimeUnit.GameYear);
		}

		State mState = new State();

		public ActionSetRaider()
		{
		}

		public override void run(Scenario scenario)
		{
			// EntityTypes is the one required field; without it, run throws before any parameter
			// is set.
			if(mState.EntityTypes == null)
				throw new GameException("Raid parameters EntityTypes is not set");

			// When Mins is set, the per-type Mins and Maxes arrays go to AttackManager and the
			// scalar Min and Max are ignored; otherwise the scalars are used.
			if(mState.Mins != null)
				TransientSingleton<AttackManager>.CurrentInstance.setRaidParameters(mState.Era, mState.HardcoreTimer, mState.EntityTypes, mState.Mins, mState.Maxes, mState.ExtraRaiderPerPopulation, mState.GracePeriod, mState.Period, mState.Variance);
			else
				TransientSingleton<AttackManager>.CurrentInstance.setRaidParameters(mState.Era, mState.HardcoreTimer, mState.EntityTypes, mState.Min, mState.Max, mState.ExtraRaiderPerPopulation, mState.GracePeriod, mState.Period, mState.Variance);
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}
	}

	public class ActionSetTimeOfYear : ScenarioAction
	{
		private class State
		{
			public float Value;
		}

		private State mState = new State();

		public ActionSetTimeOfYear()
		{
		}

		public override void run(Scenario scenario)
		{
			// Value is passed as given, with no range check here.
			TransientSingleton<SeasonManager>.CurrentInstance.setTimeOfYear(mState.Value);
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}
	}

	public class ActionSetTimeScale : ScenarioAction
	{
		/// <summary>
		/// The five selectable time scales; the clamped Index picks one.
		/// </summary>
		private static readonly float[] TimeScales = new float[]{0, 1, 2, 4, 8};

		private class State
		{
			public int Index;
		}

		private State mState = new State();

		public ActionSetTimeScale()
		{
		}

		public override void run(Scenario scenario)
		{
			// Index is clamped to 0..4 before the lookup: 3 gives scale 4, 7 gives scale 8, and -2
			// gives scale 0.
			TransientSingleton<TimeManager>.CurrentInstance.setTimeScale(TimeScales[Mathf.Clamp(mState.Index, 0, TimeScales.Length-1)]);
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}
	}

	public class ActionSetTraderPeriod : ScenarioAction
	{
		private class State
		{
			/// <summary>
			/// Defaults to zero seconds when the data gives no period.
			/// </summary>
			public TimeValue Value = new TimeValue(0, TimeUnit.Seconds);
		}

		private State mState = new State();

		public ActionSetTraderPeriod()
		{
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}

		public override void run(Scenario scenario)
		{
			TransientSingleton<SettlementManager>.CurrentInstance.setTraderPeriod(mState.Value);
		}
	}

	public class ActionSetUiLocked : ScenarioAction
	{
		private class State
		{
			public LockFlags LockFlags;
		}

		private State mState = new State();

		public ActionSetUiLocked()
		{
		}

		public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
		{
			deserializer.deserialize(mState, deserializerState);
		}

		public override void run(Scenario scenario)
		{
			TransientSingleton<GameGuiManager>.CurrentInstance.setUiLockFlags(mState.LockFlags);
		}
	}
}

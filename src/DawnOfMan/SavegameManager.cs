/*
 * Saves the running game to files in the "Saves" folder in two phases. A quick, auto or named
 * request builds a Savegame snapshot and starts a short delay. update counts that delay down, and
 * the next onPostRender after it runs out captures a screenshot, serializes and compresses the
 * snapshot, and hands it to the file helper. A cached list of .sav names drives slot naming and
 * getLatestSave; init fills it asynchronously, and it is refreshed after every write or delete.
 * initGame must run before any save request, because requestSave reads managers straight from the
 * stored SaveState.
 */
using UnityEngine;
using MeldeMex;
using System.IO;
using System.Collections.Generic;
using System;

namespace DawnOfMan
{
	/// <summary>
	/// Holds the header values plus the game state for one save; the constructor leaves Screenshot
	/// null, and onPostRender fills it just before serialization.
	/// </summary>
	public class Savegame
	{
		public int Version = Definitions.SavegameVersion;
		public string ScenarioId;
		public int Population;
		public string SettlementName;
		public Era Era;
		public double GameTime;
		// The state object is at the end as it can be deserialized into some target type. Requires that the class is deserialized last.
		public object State;
		public SerializableData Screenshot;

		public Savegame(object state, string scenarioId=null, string settlementName=null, int population=0, Era era=Era.Paleolithic, double gameTime=0)
		{
			ScenarioId = scenarioId;
			SettlementName = settlementName;
			Population = population;
			Era = era;
			State = state;
			GameTime = gameTime;
		}

	}

	public class SavegameManager : Singleton<SavegameManager>
	{
		private GameStateGame.SaveState mSaveState;
		/// <summary>
		/// Non-null while a save is queued; onPostRender writes it and sets it back to null, so one
		/// request produces one write.
		/// </summary>
		private Savegame mSavegame;
		private float mSaveTimer;
		private string mSavePath;
		private const float AutosaveTime = 900; // 15 * 60 = 15 minutes
		private const float SaveDelay = 0.06f;
		private float mAutosaveTimer;
		private PerformanceTimer mTimer = new PerformanceTimer();
		/// <summary>
		/// Holds .sav names in the order the file helper listed them; it is null until the first
		/// listing arrives, and null if the helper passes null.
		/// </summary>
		private string[] mFiles;
		private bool mIsReady;

		private const int QuickSaveSlots = 3;

		public bool isReady() { return mIsReady; }

		public void init()
		{
			mIsReady = false;
			mSaveState = null;
			mFiles = null;
			GameApi.Instance.getFileHelper().listFiles("Saves", onFilesListed);
		}

		public void initGame(GameStateGame.SaveState saveState)
		{
			mSaveState = saveState;
		}

		public void endGame()
		{
			mSaveState = null;
		}

		private void onFilesListed(string[] files)
		{
			mFiles = filterFiles(files);
			mIsReady = true;
		}

		public void onPostRender()
		{
			// Runs after a frame renders, so the screenshot includes the saving toast shown by
			// saveGame; nothing happens until the delay set there has run out.
			if(mSavegame != null && mSaveTimer <= 0)
			{
				byte[] screenshot = Util.captureScreenshot(120, TransientSingleton<GameCamera>.CurrentInstance.isHdr());
				mSavegame.Screenshot = new SerializableData(screenshot);

				mTimer.start();
				Serializer serializer = new Serializer();
				serializer.serialize(mSavegame);
				serializer.close();
				mTimer.log("Serializing");

				mTimer.start();
				GameApi.Instance.getFileHelper().save("Saves", mSavePath, Util.compressData(serializer.getData()), onWrite);
				mTimer.log("Saving");
				mSavegame = null;
			}
		}

		private void onWrite(FileOpResult result, string errorMessage)
		{
			// Refreshes the list used for naming and for the latest save after each save.
			GameApi.Instance.getFileHelper().listFiles("Saves", onFilesListed);
			// Show the result to the player
			if(result == FileOpResult.Success)
			{
				GuiManager.Instance.showToast(StringList.get("toast_game_saved") + StringList.get("colon") + Path.GetFileNameWithoutExtension(mSavePath), 5);
			}
			else
			{
				GuiManager.Instance.showToast("Could not save game: " + errorMessage, 5);
			}
		}

		/// <summary>
		/// Save and Hardcore always get a fresh numbered name; every other type cycles through the
		/// three quick-save slots.
		/// </summary>
		public string getSaveName(SaveType saveType)
		{
			if(saveType == SaveType.Save || saveType == SaveType.Hardcore)
				return getEndlessSaveName(mFiles, saveType);

			return getRecurringSaveName(mFiles, saveType, QuickSaveSlots);
		}

		/// <summary>
		/// Returns the first slot name missing from files; when all exist, returns the one found
		/// furthest into the array. For example, files quick2, quick3, quick1 with three slots give
		/// indices 2, 0, 1 for quick1, quick2, quick3, so quick1.sav is returned. Null files give
		/// quick1.sav, and zero slots give null.
		/// </summary>
		public static string getRecurringSaveName(string[] files, SaveType saveType, int slots)
		{
			string latestName = null;
			int latestIndex = -1;
			for(int i=0; i<slots; i++)
			{
				string name = getSlotSaveName(saveType, i);
				int index = -1;
				// If quick save slot does not exist
				if(files != null)
					index = Array.IndexOf(files, name);
				if(index == -1)
				{
					return name;
				}
				// The last written file has higher index
				if(index > latestIndex)
				{
					latestIndex = index;
					latestName = name;
				}
			}
			return latestName;
		}

		/// <summary>
		/// Starts at slot 1 (save2.sav for Save), and the first loop pass regenerates that same
		/// name. With save2.sav and save3.sav listed, the names tried are save2, save2, save3, then
		/// save4.sav, which is absent and returned.
		/// </summary>
		public static string getEndlessSaveName(string[] files, SaveType saveType)
		{
			int i=1;
			string name = getSlotSaveName(saveType, i);
			while(files != null && Array.IndexOf(files, name) != -1)
			{
				name = getSlotSaveName(saveType, i);
				i++;
			}
			return name;
		}

		public static string getSlotSaveName(SaveType saveType, int slot)
		{
			return saveType.ToString().ToLower() + (slot+1) + ".sav";
		}

		/// <summary>
		/// Time accumulates only while not real-paused; on passing AutosaveTime the counter resets
		/// to zero, dropping any overshoot, and an autosave is queued.
		/// </summary>
		public void tick(float timeStep)
		{
			if(!TransientSingleton<TimeManager>.CurrentInstance.isRealPaused())
			{
				mAutosaveTimer += timeStep;
				if(mAutosaveTimer > AutosaveTime)
				{
					mAutosaveTimer = 0;
					requestAutoSave();
				}
			}
		}

		public void update(float timeStep)
		{
			if(mSavegame != null && mSaveTimer > 0)
				mSaveTimer -= timeStep;
		}

		public void requestQuickSave()
		{
			requestFastSave(SaveType.Quick);
		}

		public void requestAutoSave()
		{
			requestFastSave(SaveType.Auto);
		}

		private void requestFastSave(SaveType saveType)
		{
			GameModeManager gameModeManager = TransientSingleton<GameModeManager>.CurrentInstance;
			GameMode gameMode = gameModeManager.getCurrentGameMode();
			// Single-save game modes replace both the requested type and the name with the mode's
			// own, so quick and auto saves all go to that one file.
			if(gameMode.isSingleSave())
			{
				requestSave(gameMode.getSaveType(), gameModeManager.getSingleSaveName());
			}
			else
			{
				requestSave(saveType, getSaveName(saveType));
			}
		}

		public void requestSave(SaveType saveType, string name)
		{
			saveGame(mSaveState, saveType, name, TransientSingleton<Scenario>.CurrentInstance.getId(), mSaveState.SettlementManager.getSettlementName(), mSaveState.EntityManager.getAliveResidentCount(), mSaveState.KnowledgeManager.getEra(), mSaveState.EventManager.getRealTimeElapsed());
		}

		public void deleteSave(string name)
		{
			GameApi.Instance.getFileHelper().delete("Saves", name, onDelete);
		}

		private void onDelete(FileOpResult result, string errorMessage)
		{
			GameApi.Instance.getFileHelper().listFiles("Saves", onFilesListed);
		}

		/// <summary>
		/// A new request before the write replaces the pending snapshot and path and restarts the
		/// delay, so only the last request is written.
		/// </summary>
		private void saveGame(object state, SaveType saveType, string path, string scenarioId, string settlementName, int population, Era era, double gameTime)
		{
			GuiManager.Instance.showToast(StringList.get("toast_saving"), 5);
			// Simple delay to allow GUI to render before screenshot
			mSaveTimer = SaveDelay;
			mSavegame = new Savegame(state, scenarioId, settlementName, population, era, gameTime);
			mSavePath = path;
		}

		private string[] filterFiles(string[] files)
		{
			if(files != null)
			{
				List<string> newFiles = new List<string>();
				foreach(string file in files)
				{
					if(file.EndsWith(".sav"))
					{
						newFiles.Add(file);
					}
				}
				return newFiles.ToArray();
			}
			return null;
		}

		public string[] getFiles()
		{
			return mFiles;
		}

		public string getLatestSave()
		{
			// Treats the first listed name as the latest save; returns null when there is no list
			// or it is empty.
			if(mFiles != null && mFiles.Length > 0)
				return mFiles[0];
			return null;
		}

	}
}

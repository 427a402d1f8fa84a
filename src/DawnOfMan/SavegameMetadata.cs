/*
 * Reads a save file's header fields into this object by deserializing the file at path with
 * "state" passed to the Deserializer, then lets callers check the stored version against
 * Definitions.
 */
using UnityEngine;
using MeldeMex;

namespace DawnOfMan
{
	public class SavegameMetadata
	{
		public string SettlementName;
		public string ScenarioId;
		public int Version;
		public int Population;
		public Era Era;
		public SerializableData Screenshot;
		public float GameTime;

		public SavegameMetadata()
		{

		}

		public void load(string path)
		{
			Deserializer deserializer = new Deserializer(path, "state");
			deserializer.deserialize(this);
			deserializer.close();
		}

		public bool isValid()
		{
			return Definitions.isValidSavegameVersion(Version);
		}
	}
}

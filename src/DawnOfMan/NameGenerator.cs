/*
 * Builds random names for males, females and settlements from three part lists loaded by init,
 * which must run before any generate call. Each name joins a random start, a middle piece with
 * probability MiddleChance and a random end, then capitalizes the first letter.
 */
using System;
using MeldeMex;

namespace DawnOfMan
{
	public class NameGenerator : Singleton <NameGenerator>
	{
		public class NameSetup
		{
			public string[] Start;
			public string[] Middle;
			public string[] End;
			public float MiddleChance;
		}
	
		public class NameSetups
		{
			public NameSetup Male = new NameSetup ();
			public NameSetup Female = new NameSetup ();
			public NameSetup Settlement = new NameSetup ();
		}
		
		private NameSetups mNameSetups = new NameSetups ();
	
		public NameGenerator ()
		{
		}
		
		public void init (string namesPath)
		{
			Deserializer.deserializePath (namesPath, mNameSetups);
		}
		
		public string generate (Gender gender)
		{
			switch (gender) {
			case Gender.Male:
				return generate (mNameSetups.Male);
			
			case Gender.Female:
				return generate (mNameSetups.Female);

			default:
				// Any other gender yields this literal placeholder rather than a generated name.
				return "InvalidGender";
			}
		}
		
		public string generateSettlement ()
		{
			return generate (mNameSetups.Settlement);
		}
		
		private string generate (NameSetup setup)
		{
			RandomGenerator randomGenerator = RandomGenerator.Instance;
			
			string name = setup.Start [randomGenerator.range (0, setup.Start.Length)];
			
			if (randomGenerator.randomBool(setup.MiddleChance)) {
				name = concatenate (name, setup.Middle [randomGenerator.range (0, setup.Middle.Length)]);
			}
			
			name = concatenate (name, setup.End [randomGenerator.range (0, setup.End.Length)]);
			name = Char.ToUpper (name [0]) + name.Substring (1);
			
			return name;
		}
		
		private string concatenate (string a, string b)
		{
			// When the two pieces meet on the same character, that character is kept once: "ka"
			// joined with "an" gives "kan", not "kaan". Both strings need at least one character.
			if (a [a.Length - 1] == b [0]) {
				return a + b.Substring (1);
			}

			return a + b;
		}
	}
}

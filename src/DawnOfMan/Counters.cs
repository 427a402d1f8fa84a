using System;
using System.Collections.Generic;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// A count read again each time a label draws it (getCountString is the label's text callback);
    /// without showZero a zero is shown as "-", which keeps tables readable.
    /// </summary>
    public abstract class Counter
    {
        private bool mShowZero;

        protected Counter(bool showZero)
        {
            mShowZero = showZero;
        }

        protected abstract int getCount();

        public string getCountString()
        {
            int count = getCount();
            return count == 0 && !mShowZero ? "-" : count.ToString();
        }
    }

    /// <summary>
    /// How many entities of one type the player owns, e.g. a resource in stock.
    /// </summary>
    public class EntityCounter : Counter
    {
        private EntityType mEntityType;

        public EntityCounter(EntityType entityType) : base(true)
        {
            mEntityType = entityType;
        }

        protected override int getCount()
        {
            return EntityManager.CurrentInstance.getEntityCount(Team.Player, mEntityType);
        }
    }

    public class CallbackCounter : Counter
    {
        private Func<int> mCallback;

        public CallbackCounter(Func<int> callback, bool showZero) : base(showZero)
        {
            mCallback = callback;
        }

        protected override int getCount()
        {
            return mCallback();
        }
    }

    /// <summary>
    /// Alive beings of a team and type, optionally of one gender and age.
    /// </summary>
    public class BeingCounter : Counter
    {
        private Team mTeam;
        private EntityType mEntityType;
        private Gender? mGender;
        private Age? mAge;

        public BeingCounter(Team team, EntityType entityType, bool showZero) : this(team, entityType, null, null, showZero)
        {
        }

        public BeingCounter(Team team, EntityType entityType, Gender gender, bool showZero) : this(team, entityType, gender, null, showZero)
        {
        }

        public BeingCounter(Team team, EntityType entityType, Gender? gender, Age? age, bool showZero) : base(showZero)
        {
            mTeam = team;
            mEntityType = entityType;
            mGender = gender;
            mAge = age;
        }

        protected override int getCount()
        {
            int count = 0;
            List<Entity> entities = EntityManager.CurrentInstance.getEntities();
            for (int i = 0; i < entities.Count; i++)
            {
                Being being = entities[i] as Being;
                if (being != null && being.isAlive() && being.getTeam() == mTeam && being.getEntityType() == mEntityType &&
                    (mGender == null || being.getGender() == mGender) && (mAge == null || being.getAge() == mAge))
                {
                    count++;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Progress of an entity type toward its next knowledge step: animals hunted, buildables built or
    /// resources produced.
    /// </summary>
    public class EntityProgress
    {
        /// <summary>
        /// The counts at which an entity type gives its knowledge again.
        /// </summary>
        public static readonly int[] Counts = { 1, 10, 50, 100 };

        private PhysicalEntityType mEntityType;

        public EntityProgress(PhysicalEntityType entityType)
        {
            mEntityType = entityType;
        }

        private int getCount()
        {
            if (mEntityType is AnimalType)
            {
                return KnowledgeManager.CurrentInstance.getHuntedAnimalCount((AnimalType)mEntityType);
            }
            if (mEntityType is BuildableType)
            {
                return EntityManager.CurrentInstance.getBuiltEntityCount(Team.Player, (BuildableType)mEntityType);
            }
            return KnowledgeManager.CurrentInstance.getProducedResourceCount((ResourceType)mEntityType);
        }

        public float getProgress()
        {
            int count = getCount();
            int nextCount = KnowledgeManager.CurrentInstance.getNextCount(Counts, count);
            return nextCount == int.MaxValue ? 1 : (float)count / nextCount;
        }

        public string getText()
        {
            int count = getCount();
            return getText(mEntityType.getName(), count, KnowledgeManager.CurrentInstance.getNextCount(Counts, count), mEntityType.getKnowledge());
        }

        /// <summary>
        /// "name: count", then the next step and the knowledge it gives while one is left.
        /// </summary>
        public static string getText(string name, int count, int nextCount, int knowledge)
        {
            string text = name + ": " + count;
            if (nextCount != int.MaxValue)
            {
                text += " / " + nextCount + " " + StringList.get("progress_knowledge", knowledge.ToString());
            }
            return text;
        }
    }

    public static class AgeExtensions
    {
        public static string getAnimalAgeString(this Age age)
        {
            return StringList.get("animal_age_" + age.ToString().camelCaseToLowerCase());
        }
    }
}

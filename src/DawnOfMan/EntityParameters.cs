/*
 * Carries the spawn position, team and optional producer structure into spawn, which hands it to
 * the new entity's initState; the values are fixed at construction and only read back.
 */
using UnityEngine;

namespace DawnOfMan
{
    public class EntityParameters
    {
        private Vector3 mPosition;
        private Team mTeam;
        private Structure mProducerStructure;

        /// <summary>
        /// Team.Count keeps the team the entity class gives itself.
        /// </summary>
        public EntityParameters(Vector3 position, Team team = Team.Count, Structure producerStructure = null)
        {
            mPosition = position;
            mTeam = team;
            mProducerStructure = producerStructure;
        }

        public Vector3 getPosition()
        {
            return mPosition;
        }

        public Team getTeam()
        {
            return mTeam;
        }

        public Structure getProducerStructure()
        {
            return mProducerStructure;
        }
    }
}

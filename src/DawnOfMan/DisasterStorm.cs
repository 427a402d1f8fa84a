/*
 * Runs a thunderstorm. init creates a parent object for bolts, sets storm weather and strong wind,
 * seeds a random generator from the elapsed game time and loads the thunder prefab. update counts
 * down while the manager's intensity is above 0.5 and spawns a bolt at a random terrain point each
 * time the countdown runs out. Each bolt kills a being found near the strike and plays a 3D
 * thunder sound. destroy sets the weather back to sunny and removes the parent together with its
 * bolts.
 */
using DigitalRuby.ThunderAndLightning;
using System.Collections.Generic;
using UnityEngine;
using MeldeMex;

namespace DawnOfMan
{
    public class DisasterStorm : Disaster
    {
        private GameObject mThunderPrefab;
        private GameObject mThunderParent;
        /// <summary>
        /// Holds the bolts spawned by this storm, and remove takes one out and destroys it.
        /// </summary>
        private List<GameObject> mThunders = new List<GameObject>();
        /// <summary>
        /// This is the countdown to the next bolt. init does not reset it and the manager reuses
        /// one instance, so a new storm continues the countdown left by the last one.
        /// </summary>
        private float mTime = 2.0f;
        private RandomGenerator mRandom;
        private int mIndex;
        private float mThunderPeriod;
        private const float ThunderPeriod = 2.0f;
        private const float ThunderVariance = 1.0f;
        private const float ThunderRadius = 5.0f;

        public DisasterStorm()
        {
        }

        override public void init()
        {
            mThunderParent = new GameObject();
            mThunderParent.name = "Thunder";
            mThunderPeriod = ThunderPeriod;
            TransientSingleton<TerrainManager>.CurrentInstance.setWeather(Weather.Storm);
            TransientSingleton<TerrainManager>.CurrentInstance.setWind(Wind.VeryWindy);
            // The generator is seeded with the rounded elapsed game time, so its random draws
            // depend on when the storm starts.
            mRandom = new RandomGenerator(Mathf.RoundToInt((float)TransientSingleton<EventManager>.CurrentInstance.getGameTimeElapsed()));
            mThunderPrefab = ResourceUtil.load<GameObject>("Main/Prefabs/PrefabThunder");
        }

        public override void update(float timeStep)
        {
            float stormIntensity = TransientSingleton<DisasterManager>.CurrentInstance.getIntensity();
            // No bolts fall in the first half of the fade-in or the last half of the fade-out,
            // where intensity is 0.5 or lower.
            if (stormIntensity > 0.5f)
            {
                mTime -= timeStep;
                if (mTime < 0f)
                {
                    spawnThunder(stormIntensity);
                }
            }
        }

        public void spawnThunder(float stormIntensity)
        {
            mIndex++;
            float terrainSize = TransientSingleton<TerrainManager>.CurrentInstance.getTerrainSize().x;
            const float border = 200.0f;
            // x stays a 200 border inside each side, z runs from 0 to size minus 200, and the
            // border is also the height before floorPosition. For example, size 1000 gives x in
            // 200..800 and z in 0..800.
            Vector3 target = new Vector3(mRandom.range(border, terrainSize - border), border, mRandom.range(0f, terrainSize - border));

            spawnThunder(target);
            // The next delay is 2 * (2 - intensity) ± 1, so full intensity gives 1 to 3 and
            // intensity 0.6 gives 1.8 to 3.8.
            mTime = (mThunderPeriod * (2f - Mathf.Clamp01(stormIntensity))) + mRandom.range(-ThunderVariance, ThunderVariance);
        }

        public void spawnThunder(Vector3 target)
        {
            GameObject entity = Object.Instantiate(mThunderPrefab);
            entity.transform.parent = mThunderParent.transform;
            target = GameUtil.floorPosition(target);

            // A being that findThunderTarget returns within ThunderRadius (5) of the adjusted
            // point is killed before the bolt appears.
            Being being = TransientSingleton<EntityManager>.CurrentInstance.findThunderTarget(target, ThunderRadius);
            if (being != null)
            {
                being.thunderKill();
            }

            entity.transform.position = target;

            entity.name = "Thunder " + mIndex;
            LightningBoltPrefabScript thunder = entity.GetComponentInChildren<LightningBoltPrefabScript>();
            // The bolt runs from a source object 100 units above the strike, offset by
            // rangeFlatVector(50), down to the thunder entity itself.
            thunder.Destination = entity;
            GameObject thunderSource = new GameObject();
            thunderSource.name = "ThunderSource";
            thunderSource.transform.parent = entity.transform;
            thunderSource.transform.position = entity.transform.position + Vector3.up * 100 + mRandom.rangeFlatVector(50);
            thunder.Source = thunderSource;

            mThunders.Add(entity);

            Singleton<SfxPlayer>.Instance.play3D(AudioList<AudioListGameAmbient>.Instance.Thunder, entity.transform.position, AudioFlags.None, 1f);
        }

        public void remove(GameObject thunder)
        {
            mThunders.Remove(thunder);
            GameObject.Destroy(thunder);
        }

        public override void destroy()
        {
            TransientSingleton<TerrainManager>.CurrentInstance.setWeather(Weather.Sunny);
            // Destroying the parent also destroys every bolt parented under it.
            GameObject.Destroy(mThunderParent);
        }

        public override Texture2D getIcon()
        {
            return GlobalResources.getIcon(Icon.Storm);
        }

        public override float getMoraleDecrease()
        {
            // This divides 0.2 by the base total time of 180, which gives about 0.00111.
            return 0.2f / getTotalTime();
        }

        public override SfxDefinitionAmbient getAmbientSound()
        {
            return AudioList<AudioListGameAmbient>.Instance.AmbientRainyVeryWindy;
        }
    } // end class DisasterStorm
} // end namepsace DawnOfMan

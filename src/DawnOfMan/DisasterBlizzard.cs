/*
 * Runs a winter-only blizzard. init creates the blizzard particle effect in front of the camera
 * with zero emission, switches the terrain to blizzard weather with strong wind and lowers the
 * temperature. Each update moves the effect to stay in front of the camera and sets its emission
 * to the manager's fade intensity. Each tick holds the temperature at -15. destroy sets the
 * weather back to sunny and stops and releases the particles.
 */
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    public class DisasterBlizzard : Disaster
    {
        private ParticleWrapper mBlizzardParticles;

        private const float FadeTime = 10;
        private const float ZOffset = 20;
        private const float Temperature = -15;

        public DisasterBlizzard()
        {
        }

        public override void init()
        {
            base.init();

            var camera = TransientSingleton<GameCamera>.CurrentInstance;
            // The effect is placed ZOffset (20) units along the camera's view direction.
            mBlizzardParticles = TransientSingleton<ParticleManager>.CurrentInstance.create(GlobalResources.getParticles(GlobalParticles.Blizzard), camera.getPosition() + camera.getDirection() * ZOffset);
            // Emission starts at zero so the effect fades in as update raises it with the
            // intensity.
            mBlizzardParticles.setEmissionRatio(0);
            TransientSingleton<TerrainManager>.CurrentInstance.setWeather(Weather.Blizzard);
            TransientSingleton<TerrainManager>.CurrentInstance.setWind(Wind.VeryWindy);
            // This sets -10 (Temperature + 5) at once, and the first tick then lowers it to -15.
            TransientSingleton<SeasonManager>.CurrentInstance.setTemperature(Temperature + 5);
        }

        public override void update(float timeStep)
        {
            var camera = TransientSingleton<GameCamera>.CurrentInstance;
            mBlizzardParticles.setPosition(camera.getPosition() + camera.getDirection() * ZOffset);
            // Intensity ramps from 0 to 1 over the fade time and back to 0 at the end, and
            // emission follows it.
            mBlizzardParticles.setEmissionRatio(TransientSingleton<DisasterManager>.CurrentInstance.getIntensity());
        }

        public override void tick(float timeStep)
        {
            TransientSingleton<SeasonManager>.CurrentInstance.setTemperature(Temperature);
        }

        public override void destroy()
        {
            TransientSingleton<TerrainManager>.CurrentInstance.setWeather(Weather.Sunny);
            mBlizzardParticles.stop();
            mBlizzardParticles = null;
        }

        public override SfxDefinitionAmbient getAmbientSound()
        {
            return AudioList<AudioListGameAmbient>.Instance.Blizzard;
        }

        public override string getAllowedSeason()
        {
            return "Winter";
        }

        public override Texture2D getIcon()
        {
            return GlobalResources.getIcon(Icon.Blizzard);
        }

        public override float getTotalTime()
        {
            // The length is 300 (5 * 60) with a variance of 60, so a blizzard lasts between 240
            // and 360.
            return 5 * 60;
        }

        public override float getTotalTimeVariance()
        {
            return 60f;
        }
    } // end class DisasterBlizzard
} // end namepsace DawnOfMan

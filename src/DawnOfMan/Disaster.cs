/*
 * Base for timed disasters. The manager calls init when a disaster starts or a save with one
 * active is loaded, update each frame with the step, tick on its tick step and destroy when it
 * ends. The getters supply duration, variance, fade, sound, season, icon and morale settings, with
 * neutral defaults here.
 */
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    public abstract class Disaster
    {
        protected Disaster()
        {
        }

        public virtual void init()
        {
        }

        public virtual void update(float timeStep)
        {
        }

        public virtual void tick(float timeStep)
        {
        }

        public virtual void destroy()
        {
        }

        public virtual float getTotalTime()
        {
            // The default length is 180 (3 * 60), shifted by up to ± the variance when the manager
            // triggers the disaster.
            return 3 * 60;
        }

        public virtual float getTotalTimeVariance()
        {
            return 20f;
        }

        public virtual float getFadeTime()
        {
            return 20f;
        }

        public virtual SfxDefinitionAmbient getAmbientSound()
        {
            return null;
        }

        public virtual string getAllowedSeason()
        {
            // Returning null lets the disaster start in any season.
            return null;
        }

        public virtual Texture2D getIcon()
        {
            return null;
        }

        public virtual float getMoraleDecrease()
        {
            return 0f;
        }
    } // end class Disaster
} // end namespace DawnOfMan

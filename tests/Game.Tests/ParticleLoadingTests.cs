/*
 * Checks two engine-side services, each against a freshly reset engine host. The first is the
 * particle manager, which spawns effects from a prefab and ties their simulation speed to the time
 * scale set on a TimeManager. When an effect is stopped, the manager fades its emission and then
 * destroys it. The second is the staged loader, which runs queued steps in order and repeats a
 * step until it reports success. The loader also reports progress and logs how long each stage
 * took. Each test calls EngineHost.reset first, so state left by other tests cannot change the
 * results.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DawnOfMan;
using MeldeMex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ParticleLoadingTests
    {
        /// <summary>
        /// Reads the wrapper's private mParticleSystems array by reflection and returns its first
        /// entry; if the field is renamed, GetField yields null and the call throws.
        /// </summary>
        private static ParticleSystem systemOf(ParticleWrapper wrapper)
        {
            return ((ParticleSystem[])typeof(ParticleWrapper).GetField("mParticleSystems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wrapper))[0];
        }

        [Fact]
        public void ParticlesFollowTimeScaleStopAndAreDestroyed()
        {
            EngineHost.reset();
            var prefab = new GameObject("Smoke");
            var emission = prefab.AddComponent<ParticleSystem>().emission;
            emission.rateOverTime = 10f;
            var manager = new ParticleManager();
            // The game's speed reaches the effects through TimeManager.
            var time = new TimeManager();
            // The scale is set before the effects exist, so the checks right after creation prove
            // that a new effect picks up the current scale instead of waiting for the next change.
            time.setTimeScale(9f);
            ParticleWrapper full = manager.create(prefab, Vector3.zero, ParticleTimeScale.Full, "fire");
            ParticleWrapper partial = manager.create(prefab, Vector3.one, Vector3.forward, ParticleTimeScale.Partial);
            ParticleSystem fullSystem = systemOf(full);
            ParticleSystem partialSystem = systemOf(partial);
            Assert.Equal("Particles", fullSystem.transform.parent.name);
            Assert.Equal(9f, fullSystem.main.simulationSpeed);
            // Above normal speed the partial effect runs slower than the full one: scale 9 gives 3
            // and scale 4 gives 2, while at 0.5 it stays 0.5.
            Assert.Equal(3f, partialSystem.main.simulationSpeed);
            time.setTimeScale(0.5f);
            Assert.Equal(0.5f, partialSystem.main.simulationSpeed);
            time.setTimeScale(4f);
            Assert.Equal(4f, fullSystem.main.simulationSpeed);
            Assert.Equal(2f, partialSystem.main.simulationSpeed);

            // Ratios scale the rate the effect was spawned with, not the last one set.
            partial.setEmissionRatio(0.5f);
            // The second call is needed: if ratios compounded, the rate would be 10 × 0.5 × 0.5 =
            // 2.5 instead of the 5 asserted.
            partial.setEmissionRatio(0.5f);
            Assert.Equal(5f, partialSystem.emission.rateOverTime.constant);

            // stop(1f) fades over one second of update time. After 0.5 s the rate is still the
            // spawned 10. After 1.1 s in total it has reached 0 while the object still exists, and
            // only the following update destroys it.
            full.stop(1f);
            manager.update(0.5f);
            Assert.Equal(10f, fullSystem.emission.rateOverTime.constant);
            manager.update(0.6f);
            Assert.Equal(0f, fullSystem.emission.rateOverTime.constant);
            Assert.True(fullSystem.gameObject != null);
            manager.update(0.1f);
            Assert.True(fullSystem.gameObject == null);
            Assert.True(partialSystem.gameObject != null);
            // The destroyed effect has left the manager and no longer follows the time scale.
            time.setTimeScale(2f);
            Assert.Equal(4f, fullSystem.main.simulationSpeed);

            // The partial effect's parent is the shared container checked by name above;
            // manager.destroy must both clear the static CurrentInstance and remove that
            // container.
            GameObject root = partialSystem.transform.parent.gameObject;
            manager.destroy();
            Assert.Null(ParticleManager.CurrentInstance);
            Assert.True(root == null);
        }

        [Fact]
        public void LoadingStagesRunInOrderAndReportProgress()
        {
            EngineHost.reset();
            // A loader with nothing queued counts as loaded and reports 0, so the loop below runs
            // only because stages are added after this.
            var stages = new LoadingStages();
            Assert.True(stages.isLoaded());
            Assert.Equal(0f, stages.getProgress());

            var ran = new List<string>();
            int tries = 0;
            stages.add(() => { ran.Add("a"); return true; });
            // This stage returns false on its first call, so the loader stays on it and calls it
            // again on the next update.
            stages.add(() => { ran.Add("b"); return ++tries == 2; });
            stages.add(() => { ran.Add("c"); return true; });
            var logs = new List<string>();
            Application.LogCallback onLog = (text, stack, type) => logs.Add(text);
            Application.logMessageReceived += onLog;
            var progress = new List<float>();
            // Each updateLoad call runs one stage attempt. That gives the run list a, b, b, c and
            // four progress samples: 1/3, then 1/3 again while b is retried, then 2/3, then 1.
            while (!stages.isLoaded())
            {
                stages.updateLoad();
                progress.Add(stages.getProgress());
            }
            // The handler is unhooked before asserting, so the static event stops feeding this
            // list once loading is done.
            Application.logMessageReceived -= onLog;

            Assert.Equal(new[] { "a", "b", "b", "c" }, ran);
            Assert.Equal(new[] { 1f / 3f, 1f / 3f, 2f / 3f, 1f }, progress);
            // Three timing lines for four updateLoad calls means the log follows stages, not
            // calls.
            Assert.Equal(3, logs.Count(l => l.StartsWith("Stage: ") && l.EndsWith(" ms")));
        }
    }
}

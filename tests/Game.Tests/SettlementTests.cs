/*
 * Tests births and disease over whole game runs through GameRunner. conceive turns every resident
 * into a woman and ticks the settlement a full year, so the count of residents due to give birth
 * depends only on hut room. Filling the huts stops conception, and one more built hut restores it.
 * The disease tests set the highest speed, start and stop outbreaks with setDiseaseParameters, and
 * follow one resident's health through illness and recovery.
 */
using System.Linq;
using DawnOfMan;
using Xunit;
using static Game.Tests.GameRunner;

namespace Game.Tests
{
    public class SettlementTests
    {
        /// <summary>
        /// Makes every resident a woman and ticks the settlement a year, which makes each woman
        /// with room conceive; the count of those due to give birth.
        /// </summary>
        private static int conceive()
        {
            // All women, so the count is limited only by room in the huts and not by gender.
            all<Resident>().ForEach(r => setGender(r, Gender.Female));
            SettlementManager.CurrentInstance.tick(GameplayConstants.YearTime, 1f);
            return all<Resident>().Count(r => SettlementManager.CurrentInstance.isDueToGiveBirth(r));
        }

        [Fact]
        public void ANewGamesHutsHaveRoomSoItsWomenConceiveAndChildrenAreBorn()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                // A birth then shows as the resident count rising above five within 2000 frames.
                Assert.Equal(5, conceive());
                game.runUntil(() => all<Resident>().Count > 5, 2000);
            }
        }

        [Fact]
        public void NoWomanConceivesWhileTheResidentsFillTheHutsUntilAHutMoreIsBuilt()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                // Three extra residents fill the huts, so no woman has room and none conceives.
                for (int i = 0; i < 3; i++)
                {
                    spawn<Resident>("human");
                }
                Assert.Equal(0, conceive());
                spawn<Structure>("hut").setBuilt();
                // The added hut gives room again, and eight are now due.
                Assert.Equal(8, conceive());
            }
        }

        [Fact]
        public void ADiseasePeriodBringsAnOutbreakAndTheIllLoseHealthForTheConditionTimeThenRecover()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                // The key at frame 0 sets the highest speed, the rate the frame counts below
                // assume.
                game.run(1, "0 key Alpha4");
                Resident resident = all<Resident>()[0];
                // A minute at the highest speed is 480 frames.
                DiseaseManager.CurrentInstance.setDiseaseParameters(60f, 0f, 1f);
                // 400 frames is less than a minute (480), so health is still full; the illness
                // must then appear within the next 200 frames.
                game.run(400);
                Assert.True(resident.getHealth().isMax());
                game.runUntil(() => !resident.getHealth().isMax(), 200);
                // No further outbreaks; whoever is already ill stays ill for the condition time.
                DiseaseManager.CurrentInstance.setDiseaseParameters(0f, 0f, 0f);
                game.run(1200);
                Assert.InRange(resident.getHealth().getValue(), 0.7f, 0.75f);
                // Ill for 7 minutes at most (3360 frames).
                game.run(2200);
                float health = resident.getHealth().getValue();
                game.run(64);
                Assert.True(resident.getHealth().getValue() > health);
            }
        }

        [Fact]
        public void WithoutADiseasePeriodNoResidentFallsIll()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
                game.run(1, "0 key Alpha4");
                DiseaseManager.CurrentInstance.setDiseaseParameters(0f, 0f, 1f);
                // 2000 frames is over four minutes at 480 a minute, yet nobody loses health.
                game.run(2000);
                Assert.True(all<Resident>().TrueForAll(r => r.getHealth().isMax()));
            }
        }
    }
}

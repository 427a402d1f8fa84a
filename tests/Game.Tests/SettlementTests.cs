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
            all<Resident>().ForEach(r => r.setGender(Gender.Female));
            SettlementManager.CurrentInstance.tick(GameplayConstants.YearTime, 1f);
            return all<Resident>().Count(r => SettlementManager.CurrentInstance.isDueToGiveBirth(r));
        }

        [Fact]
        public void ANewGamesHutsHaveRoomSoItsWomenConceiveAndChildrenAreBorn()
        {
            using (var game = new GameRunner())
            {
                game.newGame();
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
                for (int i = 0; i < 3; i++)
                {
                    spawn<Resident>("human");
                }
                Assert.Equal(0, conceive());
                spawn<Structure>("hut").setBuilt();
                Assert.Equal(8, conceive());
            }
        }
    }
}

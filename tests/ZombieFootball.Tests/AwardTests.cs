/*
 * Checks the award list against a running game. Each test starts the game through GameRunner and
 * reaches awards either by key presses through the menus or by calling AwardManager directly, then
 * reads the outcome from Award objects or from captured console lines. Persistence is checked by
 * disposing the game and starting it again with clearStorage false, so the saved award data must
 * come back. The last test counts exactly one unlocked award after such a restart, so it relies on
 * the default start beginning with every award locked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Sections;
using Xunit;
using ZombieFootball.Sections;

namespace ZombieFootball.Tests
{
    public class AwardTests
    {
        /// <summary>
        /// Single throws when the id is missing or listed twice, so each lookup also checks that
        /// the id is defined exactly once.
        /// </summary>
        static Award Find(string id)
        {
            return AwardManager.Instance.Awards.Single(a => a.Id == id);
        }

        [Fact]
        public void ShopFromMainMenuUnlocksWindowShoppingListedInAwardsAndKeptAfterRestart()
        {
            GameRunner.Start();
            // The capture is held in a variable rather than declared in the using, so its text can
            // still be read after the block has disposed it.
            var console = GameRunner.CaptureConsole();
            using (console)
            {
                // From the first main-menu button, Down then Enter opens the second button, which
                // the assert below expects to be the shop.
                GameRunner.Press(Keys.Down);
                GameRunner.Press(Keys.Enter);
                Assert.NotNull(GameRunner.Section<ShopSection>());
                Assert.Contains("[award] Window Shopping", console.ToString());

                // Escape returns to the main menu, and Down twice then Enter opens Extras. There,
                // Down and Enter pick its second button, the awards list, which prints one line
                // per award.
                GameRunner.Press(Keys.Escape);
                GameRunner.Press(Keys.Down);
                GameRunner.Press(Keys.Down);
                GameRunner.Press(Keys.Enter);
                GameRunner.Press(Keys.Down);
                GameRunner.Press(Keys.Enter);
                Assert.NotNull(GameRunner.Section<AwardsListSection>());
            }
            // Lines are split on LF and stripped of a trailing CR, so the filter works with either
            // line ending.
            var listed = console.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith("[awards] ")).ToList();
            // 20 lines means 20 awards are listed. Exactly one may lack ": locked", and that one
            // must be Window Shopping.
            Assert.Equal(20, listed.Count);
            Assert.Equal("[awards] Window Shopping: UNLOCKED", Assert.Single(listed, l => !l.Contains(": locked")));

            // Dispose, then a start that keeps storage: the unlock must be read back from saved
            // data.
            GameRunner.Game.Dispose();
            GameRunner.Start(clearStorage: false);
            Assert.True(Find(GameAwards.WindowShopping).Unlocked);
        }

        [Fact]
        public void EveryGameAwardIdIsDefinedWithItsTexts()
        {
            GameRunner.Start();
            // Every public static field of GameAwards is read as an award id, so a field of
            // another type would make the string cast throw.
            var ids = typeof(GameAwards).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => (string)f.GetValue(null));
            foreach (var id in ids)
            {
                var award = Find(id);
                // A title or description equal to its key fails, so each key must resolve to its
                // own text.
                Assert.NotEqual(award.TitleKey, award.Title);
                Assert.NotEqual(award.DescriptionKey, award.Description);
            }
        }

        [Fact]
        public void CountedAwardUnlocksWhenProgressReachesItsGoal()
        {
            GameRunner.Start();
            var hero = Find(GameAwards.WellDoneHero);
            // Progress adds up across calls. 9 leaves the award locked, and one more brings it to
            // 10 and unlocks it, so its goal is 10.
            AwardManager.Instance.IncAwardProgress(PlayerIndex.One, GameAwards.WellDoneHero, 9);
            Assert.False(hero.Unlocked);
            AwardManager.Instance.IncAwardProgress(PlayerIndex.One, GameAwards.WellDoneHero, 1);
            Assert.True(hero.Unlocked);
        }

        [Fact]
        public void UnknownAwardIdIsIgnored()
        {
            GameRunner.Start();
            var unlocked = new List<Award>();
            Action<Award> onUnlock = unlocked.Add;
            // The handler is on a static event, so it is removed in finally; this keeps it from
            // reaching later tests even if a call throws.
            AwardManager.AwardUnlocked += onUnlock;
            try
            {
                AwardManager.Instance.UnlockAward(PlayerIndex.One, "no_such_award");
                AwardManager.Instance.IncAwardProgress(PlayerIndex.One, "no_such_award", 5);
            }
            finally
            {
                AwardManager.AwardUnlocked -= onUnlock;
            }
            Assert.Empty(unlocked);
            // Neither call may touch a real award: none is unlocked and none has any progress.
            Assert.DoesNotContain(AwardManager.Instance.Awards, a => a.Unlocked || a.Progress > 0);
        }

        [Fact]
        public void AwardsAreSavedOnExitAndLoadedOnStart()
        {
            GameRunner.Start();
            AwardManager.Instance.UnlockAward(PlayerIndex.One, GameAwards.Elite);
            // Progress is unsigned, hence the 7u below. Only one award ends up unlocked, so 7 must
            // be short of Gifted's goal.
            AwardManager.Instance.IncAwardProgress(PlayerIndex.One, GameAwards.Gifted, 7);

            GameRunner.Game.Dispose();
            GameRunner.Start(clearStorage: false);

            Assert.True(Find(GameAwards.Elite).Unlocked);
            Assert.Equal(7u, Find(GameAwards.Gifted).Progress);
            Assert.Equal(1, AwardManager.Instance.Awards.Count(a => a.Unlocked));
        }
    }
}

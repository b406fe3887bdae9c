/*
 * Checks that high scores are recorded, ranked, shown on screen and encoded. A fresh
 * GameScoreManager takes rounds through SetNewScore and ranks them in its ScoreOrganizer. Menu key
 * presses then drive the game to HighScoresSection, whose rows are read from the captured console
 * output. The other tests use GameScoreOrganizer and GameHighscore directly, to check tie order,
 * position counting and the checksummed encoded record.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.Sections;
using Xunit;
using ZombieFootball.Scores;
using ZombieFootball.Sections;

namespace ZombieFootball.Tests
{
    public class ScoreTests
    {
        /// <summary>Drops the scores other tests recorded: the next Instance is a new manager.</summary>
        static GameScoreManager FreshScoreManager()
        {
            // The manager is a shared instance across the test process, so dropping it before
            // reading Instance keeps rounds from earlier tests out of the listed rows.
            GameRunner.DropInstance<GameScoreManager>();
            return GameScoreManager.Instance;
        }

        [Fact]
        public void FinishedRoundsAreListedBestFirstWithTheProfileNameAndNotSaved()
        {
            GameRunner.Start();
            GameScoreManager scores = FreshScoreManager();
            string name = Player.GetPlayerName(PlayerIndex.One);
            // As ArcadeGameData.FinishStage records a round: player, wave, score.
            scores.SetNewScore(PlayerIndex.One, 1, 500);
            scores.SetNewScore(PlayerIndex.One, 2, 5000);
            uint position;
            // Position is zero-based: 5000 beats the 500 round, so it is the best entry at
            // position 0.
            Assert.Equal(5000, scores.ScoreOrganizer.BestEntry(PlayerIndex.One, ScorePeriod.Global, false, out position).Score);
            Assert.Equal(0u, position);

            // Only the presses made inside the using block are captured; output is still read
            // after it is disposed.
            var output = GameRunner.CaptureConsole();
            using (output)
            {
                // Down, Down, Enter opens Extras, the third main menu item; the next Down, Down,
                // Enter opens the high-score screen from there.
                GameRunner.Press(Keys.Down);
                GameRunner.Press(Keys.Down);
                GameRunner.Press(Keys.Enter);
                GameRunner.Press(Keys.Down);
                GameRunner.Press(Keys.Down);
                GameRunner.Press(Keys.Enter);
            }

            Assert.NotNull(GameRunner.Section<HighScoresSection>());
            // The rows of ProHighScoresNode: place, score, name.
            Assert.Contains(string.Join(Environment.NewLine, "[text] 1", "[text] 5,000", "[text] " + name,
                "[text] 2", "[text] 500", "[text] " + name), output.ToString());
            // GameScoreManager sets storeLocalData false: the scores are not written.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain())
                Assert.False(store.FileExists("highscores.xml"));

            // Escape leaves the high scores, and one more frame is run before the current section
            // is read.
            GameRunner.Press(Keys.Escape);
            GameRunner.Frame();
            Assert.NotNull(GameRunner.Section<ExtrasSection>());
        }

        [Fact]
        public void HigherScoresComeFirstAndTiesGoToTheOlderRecord()
        {
            GameScoreOrganizer organizer = new GameScoreOrganizer();
            DateTime day = new DateTime(2024, 5, 1);
            // Trace: 300 ranks first; "late" and "early" tie at 100, and the older record "early"
            // goes first; 50 comes last.
            organizer.AddScore(new GameHighscore("late", day.AddHours(2), 100, true));
            organizer.AddScore(new GameHighscore("low", day, 50, true));
            organizer.AddScore(new GameHighscore("top", day.AddHours(3), 300, true));
            organizer.AddScore(new GameHighscore("early", day.AddHours(1), 100, true));

            Assert.Equal(new[] { "top", "early", "late", "low" }, organizer.GetScores(ScorePeriod.All).Select(s => s.Gamertag));
        }

        [Theory]
        [InlineData(ScorePeriod.All, 2000, 0)]
        [InlineData(ScorePeriod.All, 100, 2)]
        [InlineData(ScorePeriod.Daily, 100, 1)]
        public void PositionCountsTheRecordsOfThePeriodThatBeatTheScore(ScorePeriod period, long score, int expected)
        {
            GameScoreOrganizer organizer = new GameScoreOrganizer();
            // Trace: for All and 2000 no record beats the score, giving 0. For All and 100, only
            // 1000 and 300 count, because the equal 100 does not beat it, giving 2. For Daily and
            // 100, the 1000 from a day earlier falls outside the period, giving 1.
            organizer.AddScore(new GameHighscore("a", DateTime.Now.AddDays(-1), 1000, true));
            organizer.AddScore(new GameHighscore("b", DateTime.Now, 300, true));
            organizer.AddScore(new GameHighscore("c", DateTime.Now, 100, true));

            Assert.Equal(expected, organizer.PositionForScore(score, period));
        }

        [Fact]
        public void EncodedRecordDecodesToTheSameScore()
        {
            GameHighscore original = new GameHighscore("Zed", new DateTime(2024, 5, 1, 12, 0, 0), 12345, true);
            GameHighscore decoded = new GameHighscore();

            // Decode returns true for an intact record, and Equals then compares the decoded
            // record with the original.
            Assert.True(decoded.Decode(original.Encode()));
            Assert.True(decoded.Equals(original));
            Assert.Equal(12345, decoded.Score);
        }

        [Theory]
        [InlineData("Zed;", "Zod;")]
        [InlineData(";12345;", ";99999;")]
        public void RecordWithAnEditedFieldFailsItsChecksum(string part, string replacement)
        {
            string record = new GameHighscore("Zed", new DateTime(2024, 5, 1, 12, 0, 0), 12345, true).Encode();

            // The parts include the semicolons next to the field so that a whole name or score
            // field is replaced. Any such edit must make Decode return false.
            Assert.False(new GameHighscore().Decode(record.Replace(part, replacement)));
        }
    }
}

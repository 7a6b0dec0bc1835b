/*
 * Drives campaign play by hand, frame by frame, on the shared game fixture. Killing every undead
 * enemy must end a level, and after the trial screen the second level must start. Killing the
 * player until no lives are left must lead to a menu whose choice exits the match. Cutscenes must
 * finish alone or when A is tapped.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Game.Components;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Templates.Parameters;
using Xunit;

namespace NinjaCrash.Game.Tests
{
    [Collection("game")]
    public class CampaignTests
    {
        /// <summary>
        /// One 60 Hz frame, with total time left at zero.
        /// </summary>
        private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
        private readonly GameFixture _fixture;

        public CampaignTests(GameFixture fixture) { _fixture = fixture; }

        [Fact]
        public void LevelEndsWhenItsLastEnemyDiesAndTheNextLevelFollows()
        {
            NCGame game = _fixture.Restart("-goto", "match", "-gametype", "Campaign", "-level", "BrightLake");
            _fixture.Pad.Tap(Buttons.A, null, game.RunOneFrame);
            CampaignMatch match = game.Components.OfType<CampaignMatch>().Single();
            int completed = 0;
            match.LevelCompleted += (sender, e) => completed++;
            match.Enabled = true;

            // Up to 300 seconds of frames; every live undead is killed each frame, and the loop
            // stops at the first completion.
            for (int i = 0; i < 60 * 300 && completed == 0; i++)
            {
                foreach (Ninja enemy in MatchTests.Ninjas(match).Where(ninja => ninja.Team == (int)Team.Undead && !ninja.IsDead))
                    enemy.DieUnconditionally();
                match.Update(Frame);
            }
            Assert.Equal(1, completed);
            game.RunOneFrame();
            _fixture.Pad.Tap(Buttons.A, null, game.RunOneFrame);
            // Finishing a level is expected to bring up the trial screen, after which Start leads
            // on to the second level checked below.
            Assert.Single(game.Components.OfType<TrialScreen>());
            _fixture.Pad.Tap(Buttons.Start, null, game.RunOneFrame);
            game.RunOneFrame();

            var levels = game.Content.Load<MatchParameters>("gameparameters#" + Match.ParametersAssetName).Campaign.Levels;
            Assert.Equal(levels[1], game.Components.OfType<CampaignMatch>().Single().Level);
        }

        [Fact]
        public void CampaignIsLostWhenThePlayersLivesRunOut()
        {
            NCGame game = _fixture.Restart("-skiplogos");
            var match = new CampaignMatch(game, PlayerIndex.One, null, "levels\\brightlake", 0);
            int exited = 0;
            match.Exited += (sender, e) => exited++;
            game.Components.Add(match);
            match.Enabled = true;
            MatchTests.Step(match, 4f);
            Ninja player = MatchTests.Ninjas(match).Single(ninja => ninja.Team == (int)Team.Ninja);
            // The player's user data must be a Match.Contender, which holds the lives.
            var contender = (Match.Contender)player.UserData;

            int lives = contender.Lives, comebacks = 0;
            bool wasDead = false;

            // Enemies may kill the ninja too: kill it whenever it is back, until no life is left.
            for (int i = 0; i < 60 * 120 && (contender.Lives > 0 || !player.IsDead); i++)
            {
                // A comeback is counted on the first frame a dead ninja is alive again.
                comebacks += wasDead && !player.IsDead ? 1 : 0;
                wasDead = player.IsDead;
                // The ninja is killed only once it is fully back, not while respawning.
                if (!player.IsDead && !player.IsRespawning)
                    player.DieUnconditionally();
                match.Update(Frame);
            }
            // E.g. 3 lives at the start require at least 2 comebacks; enemy kills count as well.
            Assert.True(comebacks >= lives - 1);
            // Six more seconds pass and the player must still be dead, so no respawn remains.
            MatchTests.Step(match, 6f);
            Assert.True(player.IsDead);
            var input = GamePadInputSource.FromPlayerIndex(PlayerIndex.One);
            // Down then A on player one's pad must raise Exited exactly once.
            _fixture.Pad.Tap(Buttons.DPadDown, input, () => match.Update(Frame));
            _fixture.Pad.Tap(Buttons.A, input, () => match.Update(Frame));
            Assert.Equal(1, exited);
        }

        [Fact]
        public void CutsceneHandsOverWhenItFinishesOrIsSkipped()
        {
            NCGame game = _fixture.Game;
            int finished = 0;
            Cutscene intro = new CampaignIntro(game, PlayerIndex.One), midPoint = new CampaignMidPoint(game, PlayerIndex.One);
            intro.Finished += (sender, e) => finished++;
            midPoint.Finished += (sender, e) => finished++;
            game.Components.Add(intro);
            game.Components.Add(midPoint);

            // The intro gets up to 300 seconds to finish by itself.
            for (int i = 0; i < 60 * 300 && finished == 0; i++)
                intro.Update(Frame);
            Assert.Equal(1, finished);
            // A frame with no input must not finish the mid-point cutscene.
            midPoint.Update(Frame);
            Assert.Equal(1, finished);
            // Tapping A skips it, which raises Finished a second time.
            _fixture.Pad.Tap(Buttons.A, GamePadInputSource.FromPlayerIndex(PlayerIndex.One), () => midPoint.Update(Frame));
            Assert.Equal(2, finished);
        }
    }
}

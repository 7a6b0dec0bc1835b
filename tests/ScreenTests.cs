/*
 * Drives the restarted game's screens through the fixture's virtual pads and checks that options
 * and skill progress are saved and read back per player, and that trial limits hold for levels.
 * Most tests restart the game with -goto, so each begins on the screen it checks, with fresh
 * launch parameters.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Game.Components;
using NinjaCrash.Templates.Parameters;
using Xunit;

namespace NinjaCrash.Game.Tests
{
    [Collection("game")]
    public class ScreenTests
    {
        private readonly GameFixture _fixture;

        public ScreenTests(GameFixture fixture) { _fixture = fixture; }

        [Fact]
        public void OptionsChangedAreSavedAndReadBack()
        {
            // Options are cleared at launch. One DPadLeft tap on the options screen must lower the
            // two levels' sum by one. Zeroing the static levels before Load proves that the values
            // come back from the save.
            NCGame game = _fixture.Restart("-goto", "options", "-clearoptions");
            int levels = GameOptions.MusicLevel + GameOptions.EffectsLevel;

            _fixture.Pad.Tap(Buttons.DPadLeft, null, game.RunOneFrame);
            GameOptions.MusicLevel = GameOptions.EffectsLevel = 0;
            GameOptions.Load();

            Assert.Equal(levels - 1, GameOptions.MusicLevel + GameOptions.EffectsLevel);
        }

        [Fact]
        public void SkillUnlocksWhenItsCountIsReachedAndIsSaved()
        {
            _fixture.Restart("-goto", "mainmenu");
            GameProgressTracker tracker = GameProgressTracker.FromPlayerIndex(PlayerIndex.One);
            int target;
            // target receives the count needed for the skill. target−1 lantern builds must leave
            // it locked, and the next build must unlock it.
            tracker.GetNinjaSkillProgress(NinjaSkill.ButtonMasher, out target);

            for (int i = 1; i < target; i++)
                tracker.OnLanternBuilt();
            Assert.False(tracker.IsNinjaSkillUnlocked(NinjaSkill.ButtonMasher));
            tracker.OnLanternBuilt();
            Assert.True(tracker.IsNinjaSkillUnlocked(NinjaSkill.ButtonMasher));
            // Signing out and back in makes a fresh tracker for player one, which must still show
            // the skill unlocked.
            SignedInGamer.SignOut(PlayerIndex.One);
            SignedInGamer.SignIn(PlayerIndex.One);
            Assert.True(GameProgressTracker.FromPlayerIndex(PlayerIndex.One).IsNinjaSkillUnlocked(NinjaSkill.ButtonMasher));
        }

        [Fact]
        public void SecondPlayersInputShowsTheirOwnSkills()
        {
            NCGame game = _fixture.Restart("-goto", "ninjaskills");
            // A second virtual pad is attached, and the test expects its input to act as player
            // two. The loop below runs target builds, enough to unlock the skill.
            var padTwo = new VirtualPad(game);
            padTwo.Tap(Buttons.BigButton, null, game.RunOneFrame);
            GameProgressTracker tracker = GameProgressTracker.FromPlayerIndex(PlayerIndex.Two);
            int target;
            tracker.GetNinjaSkillProgress(NinjaSkill.ButtonMasher, out target);
            for (int i = 0; i < target; i++)
                tracker.OnLanternBuilt();

            // Player two's new skill stays marked until they have seen their skills.
            padTwo.Tap(Buttons.DPadRight, null, game.RunOneFrame);
            padTwo.Tap(Buttons.B, null, game.RunOneFrame);
            // One more frame after the B tap lets the screen act before the flag is checked.
            game.RunOneFrame();

            Assert.False(tracker.IsNinjaSkillRecentlyUnlocked(NinjaSkill.ButtonMasher));
            SignedInGamer.SignOut(PlayerIndex.Two);
        }

        [Fact]
        public void TrialShortcutToALevelNotInTheTrialStartsNoMatch()
        {
            // Soulcano is expected to be outside the trial, so the -goto shortcut must show the
            // trial screen instead of loading a match.
            NCGame game = _fixture.Restart("-goto", "match", "-level", "Soulcano");

            Assert.Empty(game.Components.OfType<LoadingScreen>());
            Assert.Single(game.Components.OfType<TrialScreen>());
        }

        [Fact]
        public void TrialOffersOnlyTrialLevels()
        {
            NCGame game = _fixture.Restart("-skiplogos");
            var levels = game.Content.Load<LevelSelectParameters>(LevelSelect.ParametersAssetName).MultiplayerLevels;
            var levelSelect = new LevelSelect(game, PlayerIndex.One, LevelSelectMode.Multiplayer);
            game.Components.Add(levelSelect);
            var selected = new System.Collections.Generic.List<LevelId>();
            levelSelect.LevelSelected += (sender, e) => selected.Add(sender.SelectedLevel);
            var input = GamePadInputSource.FromPlayerIndex(PlayerIndex.One);
            // The level select is updated directly with 1/60 s steps. The input source is passed
            // to Tap so each press and release is seen as an edge.
            Action update = () => levelSelect.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));

            // For each row, every level is selected with A and then stepped past with DPadRight.
            // DPadDown moves to the next row, and as many DPadLeft taps as the row has levels
            // return toward the first column.
            foreach (LevelId[] row in levels.Positions)
            {
                foreach (LevelId level in row)
                {
                    _fixture.Pad.Tap(Buttons.A, input, update);
                    _fixture.Pad.Tap(Buttons.DPadRight, input, update);
                }
                _fixture.Pad.Tap(Buttons.DPadDown, input, update);
                foreach (LevelId level in row)
                    _fixture.Pad.Tap(Buttons.DPadLeft, input, update);
            }

            // The asserts need at least one non-trial level to exist and at least one selection to
            // have happened. Every level that was selected must be available in the trial.
            Assert.Contains(levels.Parameters.Values, level => !level.AvailableInTrial);
            Assert.NotEmpty(selected);
            Assert.All(selected, level => Assert.True(levels.Parameters[level].AvailableInTrial));
        }
    }
}

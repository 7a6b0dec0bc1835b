/*
 * Runs matches on the brightlake level inside the shared game, advancing them by calling Update
 * directly in fixed 1/60 s steps instead of running game frames. StartMatch builds, registers and
 * warms up a match. Tests then move ninjas by setting positions and velocities through
 * IWorldWrappingGameEntity, call the ninjas' attack, powerup and death methods, and read results
 * from the Killed event, lantern counts and each ninja's Contender in UserData. Every test removes
 * its match from the game's components and disposes it before returning, because the next test in
 * the collection reuses the same game.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.Components;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Game.GameEntities.Projectiles;
using Xunit;

namespace NinjaCrash.Game.Tests
{
    // Matches of two local players (nobody presses their pads), the ninjas driven through their own methods.
    [Collection("game")]
    public class MatchTests
    {
        private readonly GameFixture _fixture;

        public MatchTests(GameFixture fixture) { _fixture = fixture; }

        /// <summary>
        /// Builds a two-player match with both players local and registers it as a game component.
        /// Tests start from a match that has already run four simulated seconds.
        /// </summary>
        internal static MultiplayerMatch StartMatch(NCGame game, GameType gameType, int targetScore)
        {
            var match = new MultiplayerMatch(game, PlayerIndex.One, "levels\\brightlake", gameType, targetScore, false, 1f);
            match.AddPlayer(PlayerIndex.One, 0, PlayerType.Local);
            match.AddPlayer(PlayerIndex.Two, 1, PlayerType.Local);
            game.Components.Add(match);
            match.Enabled = match.Visible = true;
            // Four seconds of fixed steps run before the match is handed back, so ninjas and
            // lanterns already exist in the physics world when Ninjas reads it.
            Step(match, 4f);
            return match;
        }

        internal static void Step(Match match, float seconds)
        {
            // Each update passes zero total time and 1/60 s elapsed. The float counter sets how
            // many updates run: Step(match, 1/60f) runs exactly one, since 0 < 1/60. Step(match,
            // 0.25f) runs 15 or 16, depending on how the summed 1/60f rounds.
            for (float time = 0; time < seconds; time += 1 / 60f)
                match.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));
        }

        // Waits for a ninja killed earlier to be back and no longer invincible.
        internal static bool WaitAlive(Match match, Ninja ninja)
        {
            // The cap of 600 single-frame steps is ten seconds of game time. If the ninja is still
            // dead or respawning after that, the method returns false and the caller's assert
            // fails.
            for (int i = 0; i < 600 && (ninja.IsDead || ninja.IsRespawning); i++)
                Step(match, 1 / 60f);
            return !ninja.IsDead && !ninja.IsRespawning;
        }

        private static void Attack(Match match, Ninja attacker, Ninja victim)
        {
            // One hit per frame, for at most 300 frames (five seconds), stopping as soon as the
            // victim is dead.
            for (int i = 0; i < 300 && !victim.IsDead; i++)
            {
                victim.TakeEnemyAttack(attacker);
                Step(match, 1 / 60f);
            }
        }

        internal static Ninja[] Ninjas(Match match)
        {
            // Ninjas are found through the UserData of every physics body. Distinct drops repeats
            // when more than one body points at the same ninja. Ordering by CharacterIndex keeps
            // [0] and [1] the same ninjas on every call.
            return match.World.BodyList.Select(body => body.UserData).OfType<Ninja>().Distinct().OrderBy(ninja => ninja.CharacterIndex).ToArray();
        }

        private static Func<CauseOfDeath?> WatchDeath(Ninja ninja)
        {
            // The closure keeps the cause of the latest kill, and it stays null until the ninja is
            // killed. The handler remains attached for the rest of the match.
            CauseOfDeath? cause = null;
            ninja.Killed += (Ninja sender, ref NinjaStateSnapshot priorState, NinjaKilledEventArgs e) => cause = e.Cause;
            return () => cause;
        }

        // Brightlake's middle platform (7.5 m to 12.5 m) has its top at 5.75 m below the sky, with nothing above it.
        private static void Drop(Match match, Ninja ninja, float x, float height)
        {
            ((IWorldWrappingGameEntity)ninja).Position = new Vector2(x, 5.2f - height);
            ((IWorldWrappingGameEntity)ninja).Velocity = Vector2.Zero;
            // Lanterns are released so the landing is tested on a ninja with none. Three seconds
            // of steps give the fall time to finish. Height 0.5 puts the ninja at y 4.7; height 5
            // puts it at y 0.2.
            ninja.ReleaseLanterns();
            Step(match, 3f);
        }

        [Fact]
        public void NinjaWithoutLanternsCrashesOnAHardLandingOnly()
        {
            MultiplayerMatch match = StartMatch(_fixture.Game, GameType.CrashMatch, 10);
            Ninja ninja = Ninjas(match)[0];
            var death = WatchDeath(ninja);

            // Both x values lie over the middle platform. The half-metre drop must leave the ninja
            // alive, while the five-metre drop must end in a Crash.
            Drop(match, ninja, 8f, 0.5f);
            Assert.Equal(0, ninja.LanternCount);
            Assert.False(ninja.IsDead);
            Drop(match, ninja, 12f, 5f);
            Assert.Equal(CauseOfDeath.Crash, death());
            _fixture.Game.Components.Remove(match);
            match.Dispose();
        }

        [Fact]
        public void NinjaFromAboveBurstsAnEnemyLantern()
        {
            MultiplayerMatch match = StartMatch(_fixture.Game, GameType.CrashMatch, 10);
            Ninja[] ninjas = Ninjas(match);
            int lanterns = ninjas[1].LanternCount;

            // Tethered lanterns sway: drop onto the lantern's place again until one bursts.
            for (int i = 0; i < 8 && ninjas[1].LanternCount == lanterns; i++)
            {
                // The lantern is looked up again on each pass because it moves. The attacker is
                // then put 1 m above it, moving down at 5 m/s, for a quarter second; at most eight
                // tries are made.
                AbstractLantern lantern = match.World.BodyList.Select(body => body.UserData).OfType<AbstractLantern>().First(l => l.Owner == ninjas[1]);
                ((IWorldWrappingGameEntity)ninjas[0]).Position = lantern.BodyPosition - new Vector2(0, 1f);
                ((IWorldWrappingGameEntity)ninjas[0]).Velocity = new Vector2(0, 5f);
                Step(match, 0.25f);
            }

            Assert.True(ninjas[1].LanternCount < lanterns);
            _fixture.Game.Components.Remove(match);
            match.Dispose();
        }

        [Fact]
        public void OceanKillsAndTheWorldWrapsLeftToRight()
        {
            MultiplayerMatch match = StartMatch(_fixture.Game, GameType.CrashMatch, 10);
            Ninja[] ninjas = Ninjas(match);
            var death = WatchDeath(ninjas[0]);

            ((IWorldWrappingGameEntity)ninjas[1]).Position = new Vector2(20.2f, 5f);
            ((IWorldWrappingGameEntity)ninjas[0]).Position = new Vector2(10f, 10.8f);
            Step(match, 1f);

            Assert.Equal(CauseOfDeath.Hazard, death());
            Assert.InRange(ninjas[1].Position.X, 0f, 2f);
            _fixture.Game.Components.Remove(match);
            match.Dispose();
        }

        [Fact]
        public void CollectedPowerupIsUsed()
        {
            MultiplayerMatch match = StartMatch(_fixture.Game, GameType.CrashMatch, 10);
            Ninja ninja = Ninjas(match)[0];

            // A collected Kunai becomes the on-demand powerup. Using it must empty that slot and
            // put a Kunai body into the world within 0.1 s of steps.
            ninja.CollectPowerup(PowerupType.Kunai);
            Assert.Equal(PowerupType.Kunai, ninja.OnDemandPowerupType);
            ninja.UsePowerup();
            Step(match, 0.1f);

            Assert.Null(ninja.OnDemandPowerupType);
            Assert.Contains(match.World.BodyList, body => body.UserData is Kunai);
            _fixture.Game.Components.Remove(match);
            match.Dispose();
        }

        [Fact]
        public void CrashMatchEndsAtItsTargetScoreAndLaterDeathsCountNoMore()
        {
            // With a target score of 2, two kills by ninja one must win the match. WaitAlive
            // between the attacks makes the second attack land on a respawned ninja that is no
            // longer invincible.
            MultiplayerMatch match = StartMatch(_fixture.Game, GameType.CrashMatch, 2);
            Ninja[] ninjas = Ninjas(match);

            Attack(match, ninjas[0], ninjas[1]);
            Assert.True(WaitAlive(match, ninjas[1]));
            Assert.False(ninjas[0].Winner);
            Attack(match, ninjas[0], ninjas[1]);
            Step(match, 1f);

            Assert.Equal(2, ((Match.Contender)ninjas[0].UserData).Score);
            Assert.True(ninjas[0].Winner);
            // A death after the win must leave the winner's score at 2.
            ninjas[0].DieUnconditionally();
            Step(match, 1f);
            Assert.Equal(2, ((Match.Contender)ninjas[0].UserData).Score);
            _fixture.Game.Components.Remove(match);
            match.Dispose();
        }

        [Fact]
        public void LastNinjaStandingEndsWhenOneNinjaHasLivesLeft()
        {
            // The target score passed here is 0. Ninja two is killed until one life is left; the
            // assert on WaitAlive stops the loop from killing a ninja that has not yet come back.
            MultiplayerMatch match = StartMatch(_fixture.Game, GameType.LastNinjaStanding, 0);
            Ninja[] ninjas = Ninjas(match);
            var loser = (Match.Contender)ninjas[1].UserData;

            while (loser.Lives > 1)
            {
                ninjas[1].DieUnconditionally();
                Assert.True(WaitAlive(match, ninjas[1]));
            }
            Assert.Equal(1, loser.Lives);
            Assert.False(ninjas[0].Winner);
            ninjas[1].DieUnconditionally();
            Step(match, 1f);

            Assert.Equal(0, loser.Lives);
            Assert.True(ninjas[0].Winner);
            _fixture.Game.Components.Remove(match);
            match.Dispose();
        }

        [Fact]
        public void AINinjasAloneEndALastNinjaStandingMatch()
        {
            // Three AI players join and only Enabled is set, so the match is updated but never
            // drawn. One second of steps runs before the ninjas are read.
            var match = new MultiplayerMatch(_fixture.Game, PlayerIndex.One, "levels\\brightlake", GameType.LastNinjaStanding,
                0, false, 1f);
            for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Three; player++)
                match.AddPlayer(player, (int)player, PlayerType.AI);
            _fixture.Game.Components.Add(match);
            match.Enabled = true;
            Step(match, 1f);
            Ninja[] ninjas = Ninjas(match);
            // Counts the ninjas whose contender still has lives; the match is over when this
            // reaches one.
            Func<int> withLives = () => ninjas.Count(ninja => ((Match.Contender)ninja.UserData).Lives > 0);

            // They used to hover at the sky for ever; ten minutes at the most.
            for (int i = 0; i < 60 * 600 && withLives() > 1; i++)
                Step(match, 1 / 60f);

            Assert.Equal(1, withLives());
            _fixture.Game.Components.Remove(match);
            match.Dispose();
        }
    }
}

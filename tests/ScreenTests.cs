using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Game.Components;
using Xunit;

namespace NinjaCrash.Game.Tests
{
    [Collection("game")]
    public class ScreenTests
    {
        private readonly GameFixture _fixture;

        public ScreenTests(GameFixture fixture) { _fixture = fixture; }

        [Fact]
        public void GoToShortcutReachesItsScreen()
        {
            NCGame game = _fixture.Restart("-goto", "ninjaskills");

            Assert.Single(game.Components.OfType<NinjaSkillsScreen>());
        }
    }
}

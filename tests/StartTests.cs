/*
 * Checks that LaunchParameters parses values and flags regardless of culture and rejects malformed
 * arguments, and that ArchiveContentManager loads and caches an entry named by archive and path.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Parameters;
using Xunit;

namespace NinjaCrash.Game.Tests
{
    /// <summary>
    /// Joining the game collection keeps these changes to the static LaunchParameters from running
    /// alongside the other game tests.
    /// </summary>
    [Collection("game")]
    public class StartTests
    {
        [Fact]
        public void LaunchParametersTakeValuesAndFlags()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The German culture writes decimals with a comma, so "0.5" still parsing as 0.5 shows
            // the parse does not follow the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            LaunchParameters.Initialize(new CommandLineArguments(new[] {
                "-goto", "match", "-level", "Dojo", "-players", "2", "-aiplayers", "1", "-aiaptitude", "0.5",
                "-targetscore", "7", "-screenheight", "540", "-friendlyfire", "-skiplogos", "-drawgrid" }));
            CultureInfo.CurrentCulture = culture;

            Assert.Equal("match", LaunchParameters.GoTo);
            Assert.Equal("Dojo", LaunchParameters.Level);
            Assert.Equal(2, LaunchParameters.Players);
            Assert.Equal(1, LaunchParameters.AIPlayers);
            Assert.Equal(0.5f, LaunchParameters.AIAptitude);
            Assert.Equal(7, LaunchParameters.TargetScore);
            Assert.Equal(540, LaunchParameters.ScreenHeight);
            Assert.True(LaunchParameters.FriendlyFire && LaunchParameters.SkipLogos && LaunchParameters.DrawGrid);
            Assert.False(LaunchParameters.FullScreen || LaunchParameters.DrawFixtures || LaunchParameters.SimulateTrial);
            // A value that is not given, as MusicLevel here, reads back as -1.
            Assert.Equal(-1, LaunchParameters.MusicLevel);
        }

        /// <summary>
        /// The three cases are a number that is not numeric, a flag followed by a stray value, and
        /// a name without its leading dash.
        /// </summary>
        [Theory]
        [InlineData("-players", "two")]
        [InlineData("-skiplogos", "yes")]
        [InlineData("players", "2")]
        public void BadArgumentIsReported(string name, string value)
        {
            Assert.Throws<CommandLineArgumentsException>(
                () => LaunchParameters.Initialize(new CommandLineArguments(new[] { name, value })));
        }

        [Fact]
        public void ArchiveEntryLoadsThroughArchiveContentManager()
        {
            var content = new ArchiveContentManager(new GameServiceContainer(), "Content");
            // The name joins the archive and the entry path with '#'. A second load must return
            // the same instance, and a missing entry must throw ContentLoadException.
            var parameters = content.Load<LanternParameters>("gameparameters#parameters\\lantern");

            Assert.NotNull(parameters.Body);
            Assert.Same(parameters, content.Load<LanternParameters>("gameparameters#parameters\\lantern"));
            Assert.Throws<Microsoft.Xna.Framework.Content.ContentLoadException>(
                () => content.Load<LanternParameters>("gameparameters#parameters\\nosuchentry"));
        }
    }
}

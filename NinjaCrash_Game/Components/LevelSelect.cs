/*
 * Grid of levels for the campaign or multiplayer, chosen by mode. LoadContent draws every level
 * from the positions table, tints those not playable, and adds a lock icon to those still locked.
 * Update moves a blinking selector with the pad. On A or Start over a playable level it sets
 * SelectedLevel and raises LevelSelected; B or Back raises Cancelled. The Random entry resolves to
 * a random playable level from the grid.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Time;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class LevelSelect : DrawableGameComponent
    {
        public const string ParametersAssetName = "gameparameters#parameters\\levelselect";

        private static readonly Random _random = new();

        private readonly LevelSelectMode _mode;
        private readonly PlayerIndex _playerIndex;
        private ContentManager _content;
        private Scene _scene;
        private Timeline _timeline;
        private LevelSelectParameters.Levels _levels;
        private Renderable _selector;
        private int _row, _column;

        public LevelSelect(Microsoft.Xna.Framework.Game game, PlayerIndex playerIndex, LevelSelectMode mode)
            : base(game)
        {
            _playerIndex = playerIndex;
            _mode = mode;
        }

        public event EventHandler<LevelSelect, EventArgs> LevelSelected, Cancelled;

        public LevelId SelectedLevel { get; private set; }

        protected override void LoadContent()
        {
            _content = new ArchiveContentManager(Game.Services, Game.Content.RootDirectory);
            var parameters = _content.Load<LevelSelectParameters>(ParametersAssetName);
            _levels = _mode == LevelSelectMode.Multiplayer ? parameters.MultiplayerLevels : parameters.CampaignLevels;
            _scene = new Scene(GraphicsDevice, _content);
            Array.ForEach(parameters.Backgrounds, background => _scene.Add(background, SceneDepth.Background));
            Array.ForEach(parameters.Foregrounds, foreground => _scene.Add(foreground, SceneDepth.HUD));
            // Shows which pad is choosing.
            _scene.Add(parameters.PlayerIcons[(int)_playerIndex], SceneDepth.HUD).Position = parameters.PlayerIconPosition;
            foreach (var row in _levels.Positions)
            {
                foreach (LevelId level in row)
                {
                    var levelParameters = _levels.Parameters[level];
                    Renderable renderable = _scene.Add(levelParameters.Renderable, SceneDepth.HUD);
                    // Tinted when locked, or when trial mode excludes the level.
                    if (!IsPlayable(level)) { renderable.Color = parameters.LockedColor; }
                    // The lock icon marks only levels not yet unlocked, not trial-only ones.
                    if (!IsUnlocked(level) && levelParameters.LockedIcon != null)
                    {
                        _scene.Add(levelParameters.LockedIcon, SceneDepth.HUD).Position = levelParameters.Renderable.Position;
                    }
                }
            }
            _selector = _scene.Add(parameters.Selector.Renderable, SceneDepth.HUD);
            _timeline = new Timeline();
            _timeline.AddEvent(ToggleSelectorVisibility, parameters.Selector.FlashPeriod, true);
        }

        private bool IsUnlocked(LevelId level)
        {
            var tracker = GameProgressTracker.FromPlayerIndex(_playerIndex);
            // With a progress tracker the tracker decides; without one, the level's
            // UnlockedAtStart flag does.
            return tracker?.IsLevelUnlocked(level, _levels.Parameters[level]) ?? _levels.Parameters[level].UnlockedAtStart;
        }

        /// <summary>
        /// In trial mode a level must also be marked AvailableInTrial.
        /// </summary>
        private bool IsPlayable(LevelId level) { return IsUnlocked(level) && (!Guide.IsTrialMode || _levels.Parameters[level].AvailableInTrial); }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _timeline.AddTime(elapsedSeconds);
            _scene.Update(elapsedSeconds);
            var input = GamePadInputSource.FromPlayerIndex(_playerIndex);
            LevelId[][] positions = _levels.Positions;
            LevelId level = positions[_row][_column];
            if ((input.IsButtonPressed(Buttons.A) || input.IsButtonPressed(Buttons.Start)) && IsPlayable(level))
            {
                var levels = new List<LevelId>();
                // Candidates for Random are every playable entry in the grid except Random itself.
                Array.ForEach(positions, row => levels.AddRange(Array.FindAll(row, l => l != LevelId.Random && IsPlayable(l))));
                SelectedLevel = level == LevelId.Random ? levels[_random.Next(levels.Count)] : level;
                LevelSelected?.Invoke(this, EventArgs.Empty);
            }
            else if (input.IsButtonPressed(Buttons.B) || input.IsButtonPressed(Buttons.Back)) { Cancelled?.Invoke(this, EventArgs.Empty); }
            // Up and down move the row and take priority over left and right in the same frame.
            _row = MathHelper.Clamp(_row + (input.IsUpPressed ? -1 : input.IsDownPressed ? 1 : 0), 0, positions.Length - 1);
            // The column is clamped to the new row's length. For example, column 4 moving onto a
            // row of 3 becomes 2.
            _column = MathHelper.Clamp(_column + (input.IsUpPressed || input.IsDownPressed ? 0 : input.IsLeftPressed ? -1 : input.IsRightPressed ? 1 : 0), 0, positions[_row].Length - 1);
            // The selector sits on the template position of the level under it.
            _selector.Position = _levels.Parameters[positions[_row][_column]].Renderable.Position;
        }

        public override void Draw(GameTime gameTime) { _scene.Draw(); }

        public LevelSelectMode Mode { get { return _mode; } }
        public PlayerIndex PlayerIndex { get { return _playerIndex; } }
        private void ToggleSelectorVisibility() { _selector.Visible = !_selector.Visible; }

        protected override void UnloadContent() { _content.Dispose(); }
    }
}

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
using NinjaCrash.Templates.Video;
using NinjaCrash.Time;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class LevelSelect : DrawableGameComponent
    {
        public const string ParametersAssetName = "gameparameters#parameters\\levelselect";

        private static readonly Random _random = new Random();

        private readonly LevelSelectMode _mode;
        private readonly PlayerIndex _playerIndex;
        private ContentManager _content;
        private Scene _scene;
        private Timeline _timeline;
        private LevelSelectParameters.Levels _levels;
        private Renderable _selector;
        private int _row;
        private int _column;
        private LevelId _selectedLevel;

        public LevelSelect(Microsoft.Xna.Framework.Game game, PlayerIndex playerIndex, LevelSelectMode mode)
            : base(game)
        {
            _playerIndex = playerIndex;
            _mode = mode;
        }

        public event EventHandler<LevelSelect, EventArgs> LevelSelected;
        public event EventHandler<LevelSelect, EventArgs> Cancelled;

        public LevelId SelectedLevel { get { return _selectedLevel; } }
        public string SelectedLevelTemplateAssetName { get { return _levels.Parameters[_selectedLevel].TemplateAssetName; } }

        protected override void LoadContent()
        {
            _content = new ArchiveContentManager(Game.Services, Game.Content.RootDirectory);
            LevelSelectParameters parameters = _content.Load<LevelSelectParameters>(ParametersAssetName);
            _levels = _mode == LevelSelectMode.Multiplayer ? parameters.MultiplayerLevels : parameters.CampaignLevels;
            _scene = new Scene(GraphicsDevice, _content);
            foreach (IRenderableTemplate background in parameters.Backgrounds)
            {
                _scene.Add(background, SceneDepth.Background);
            }
            foreach (IRenderableTemplate foreground in parameters.Foregrounds)
            {
                _scene.Add(foreground, SceneDepth.HUD);
            }
            _scene.Add(parameters.PlayerIcons[(int)_playerIndex], SceneDepth.HUD).Position = parameters.PlayerIconPosition;

            foreach (LevelId[] row in _levels.Positions)
            {
                foreach (LevelId level in row)
                {
                    LevelSelectParameters.LevelParameters levelParameters = _levels.Parameters[level];
                    Renderable renderable = _scene.Add(levelParameters.Renderable, SceneDepth.HUD);
                    bool unlocked = IsUnlocked(level);
                    if (!unlocked || !IsAvailableInTrial(level))
                    {
                        renderable.Color = parameters.LockedColor;
                    }
                    if (!unlocked && levelParameters.LockedIcon != null)
                    {
                        _scene.Add(levelParameters.LockedIcon, SceneDepth.HUD).Position = levelParameters.Renderable.Position;
                    }
                }
            }
            _selector = _scene.Add(parameters.Selector.Renderable, SceneDepth.HUD);
            _timeline = new Timeline();
            _timeline.AddEvent(ToggleSelectorVisibility, parameters.Selector.FlashPeriod, true);
            Select(0, 0);
        }

        private bool IsUnlocked(LevelId level)
        {
            LevelSelectParameters.LevelParameters levelParameters = _levels.Parameters[level];
            GameProgressTracker tracker = GameProgressTracker.FromPlayerIndex(_playerIndex);
            return tracker != null ? tracker.IsLevelUnlocked(level, levelParameters) : levelParameters.UnlockedAtStart;
        }

        private bool IsAvailableInTrial(LevelId level)
        {
            return !Guide.IsTrialMode || _levels.Parameters[level].AvailableInTrial;
        }

        private bool IsPlayable(LevelId level)
        {
            return IsUnlocked(level) && IsAvailableInTrial(level);
        }

        private void Select(int row, int column)
        {
            _row = row;
            _column = column;
            _selector.Position = _levels.Parameters[_levels.Positions[row][column]].Renderable.Position;
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _timeline.AddTime(elapsedSeconds);
            _scene.Update(elapsedSeconds);

            GamePadInputSource input = GamePadInputSource.FromPlayerIndex(_playerIndex);
            LevelId[][] positions = _levels.Positions;
            if (input.IsButtonPressed(Buttons.A) || input.IsButtonPressed(Buttons.Start))
            {
                LevelId level = positions[_row][_column];
                if (IsPlayable(level))
                {
                    _selectedLevel = level == LevelId.Random ? PickRandomLevel() : level;
                    if (LevelSelected != null) { LevelSelected(this, EventArgs.Empty); }
                }
            }
            else if (input.IsButtonPressed(Buttons.B) || input.IsButtonPressed(Buttons.Back))
            {
                if (Cancelled != null) { Cancelled(this, EventArgs.Empty); }
            }
            else if (input.IsUpPressed && _row > 0)
            {
                Select(_row - 1, Math.Min(_column, positions[_row - 1].Length - 1));
            }
            else if (input.IsDownPressed && _row < positions.Length - 1)
            {
                Select(_row + 1, Math.Min(_column, positions[_row + 1].Length - 1));
            }
            else if (input.IsLeftPressed && _column > 0)
            {
                Select(_row, _column - 1);
            }
            else if (input.IsRightPressed && _column < positions[_row].Length - 1)
            {
                Select(_row, _column + 1);
            }
        }

        private LevelId PickRandomLevel()
        {
            List<LevelId> levels = new List<LevelId>();
            foreach (LevelId[] row in _levels.Positions)
            {
                foreach (LevelId level in row)
                {
                    if (level != LevelId.Random && IsPlayable(level)) { levels.Add(level); }
                }
            }
            return levels[_random.Next(levels.Count)];
        }

        public override void Draw(GameTime gameTime) { _scene.Draw(); }

        public LevelSelectMode Mode { get { return _mode; } }
        public PlayerIndex PlayerIndex { get { return _playerIndex; } }
        private void ToggleSelectorVisibility() { _selector.Visible = !_selector.Visible; }

        protected override void UnloadContent() { _content.Dispose(); }
    }
}

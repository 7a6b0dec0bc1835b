/*
 * Grid of ninja skills for one player at a time. It shows which skills are unlocked or newly
 * unlocked, a progress bar, and the selected skill's description and progress. Any pad with a
 * progress tracker can take over the view by pressing a button; B or Back closes. Trackers shown
 * are remembered, and their recently-unlocked marks are cleared on unload.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using NinjaCrash.Circus;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.Video;
using NinjaCrash.Time;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class NinjaSkillsScreen : DrawableGameComponent
    {
        private readonly List<Renderable> _playerRenderables = new();
        private readonly List<GameProgressTracker> _viewed = new();
        private PlayerIndex _playerIndex;
        private ContentManager _content;
        private Scene _scene;
        private Audio _audio;
        private Timeline _timeline;
        private NinjaSkillsScreenParameters _parameters;
        private Renderable _selector, _description;
        private BitmapText _skillProgress;
        private int _row, _column;

        public NinjaSkillsScreen(Microsoft.Xna.Framework.Game game, PlayerIndex playerIndex)
            : base(game)
        {
            _playerIndex = playerIndex;
        }

        public event EventHandler<NinjaSkillsScreen, EventArgs> Closed;

        protected override void LoadContent()
        {
            _content = new ArchiveContentManager(Game.Services, Game.Content.RootDirectory);
            _audio = (Audio)Game.Services.GetService(typeof(Audio));
            _parameters = _content.Load<NinjaSkillsScreenParameters>("gameparameters#parameters\\ninjaskillsscreen");
            _scene = new Scene(GraphicsDevice, _content);
            Array.ForEach(_parameters.Backgrounds, background => _scene.Add(background, SceneDepth.Background));
            _skillProgress = _scene.Add(_parameters.SkillProgressFont, SceneDepth.HUD);
            _selector = _scene.Add(_parameters.Selector.Renderable, SceneDepth.HUD);
            _timeline = new Timeline();
            _timeline.AddEvent(ToggleSelectorVisibility, _parameters.Selector.FlashPeriod, true);
            // If the opening pad has no tracker, the view falls back to the first signed-in
            // gamer's pad.
            if (GameProgressTracker.FromPlayerIndex(_playerIndex) == null)
            {
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    _playerIndex = gamer.PlayerIndex;
                    break;
                }
            }
            ShowPlayer(_playerIndex);
        }

        private void ShowPlayer(PlayerIndex playerIndex)
        {
            var tracker = GameProgressTracker.FromPlayerIndex(playerIndex);
            _playerIndex = playerIndex;
            // Marks this tracker's recent unlocks for clearing on unload.
            if (tracker != null) { _viewed.Add(tracker); }
            _playerRenderables.ForEach(renderable => renderable.Dispose());
            _playerRenderables.Clear();
            foreach (var row in _parameters.Skills)
            {
                foreach (var skill in row)
                {
                    Add(tracker?.IsNinjaSkillUnlocked(skill.Key) == true ? skill.UnlockedIcon : skill.LockedIcon, skill.Position);
                    if (tracker?.IsNinjaSkillRecentlyUnlocked(skill.Key) == true) { Add(_parameters.RecentlyUnlockedIcon, skill.Position); }
                }
            }
            var progressBars = _parameters.ProgressBar.Renderables;
            // Integer division picks the bar image. For example, 5 of 20 skills with 11 images
            // gives 5 × 10 / 20 = 2.
            Add(progressBars[(tracker?.UnlockedNinjaSkillCount ?? 0) * (progressBars.Length - 1) / (int)NinjaSkill.Count], _parameters.ProgressBar.Position);
            Add(_parameters.PlayerIcons.Renderables[(int)playerIndex], _parameters.PlayerIcons.Position);
            // The same grid cell stays selected when switching players.
            Select(_row, _column);
        }

        private void Select(int row, int column)
        {
            _row = row;
            _column = column;
            var skill = _parameters.Skills[row][column];
            _selector.Position = skill.Position;
            _description?.Dispose();
            _description = _scene.Add(skill.Description, SceneDepth.HUD);
            _description.Position = _parameters.DescriptionsPosition;
            var tracker = GameProgressTracker.FromPlayerIndex(_playerIndex);
            int target = 0;
            int progress = tracker?.GetNinjaSkillProgress(skill.Key, out target) ?? 0;
            // A count shows only for skills needing more than one step, capped at the target.
            _skillProgress.Text = target > 1 ? Math.Min(progress, target) + "/" + target : string.Empty;
        }

        private void Add(IRenderableTemplate template, Vector2 position)
        {
            Renderable renderable = _scene.Add(template, SceneDepth.HUD);
            renderable.Position = position;
            _playerRenderables.Add(renderable);
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _timeline.AddTime(elapsedSeconds);
            _scene.Update(elapsedSeconds);
            foreach (var input in GamePadInputSource.All)
            {
                bool cancel = input.IsButtonPressed(Buttons.B) || input.IsButtonPressed(Buttons.Back);
                bool up = input.IsUpPressed, down = input.IsDownPressed, left = input.IsLeftPressed, right = input.IsRightPressed;
                // Skips pads with no relevant press, and other pads that have no tracker.
                if (!(cancel || up || down || left || right || input.IsButtonPressed(Buttons.A)) ||
                    (input.PlayerIndex != _playerIndex && GameProgressTracker.FromPlayerIndex(input.PlayerIndex) == null))
                {
                    continue;
                }
                // Another pad's press first switches the view to that player, then is applied.
                if (input.PlayerIndex != _playerIndex) { ShowPlayer(input.PlayerIndex); }
                if (cancel)
                {
                    Closed?.Invoke(this, EventArgs.Empty);
                    break;
                }
                var skills = _parameters.Skills;
                // Moves like LevelSelect: vertical first, then the column clamped to the new row.
                int row = MathHelper.Clamp(_row + (up ? -1 : down ? 1 : 0), 0, skills.Length - 1);
                int column = MathHelper.Clamp(_column + (up || down ? 0 : left ? -1 : right ? 1 : 0), 0, skills[row].Length - 1);
                if (row != _row || column != _column)
                {
                    Select(row, column);
                    var sounds = _parameters.Selector.MovementSounds;
                    _audio.Play(up ? sounds.Up : down ? sounds.Down : left ? sounds.Left : sounds.Right);
                }
                // Only one pad is handled per frame.
                break;
            }
        }

        private void ToggleSelectorVisibility() { _selector.Visible = !_selector.Visible; }

        protected override void UnloadContent()
        {
            // Clearing happens when the screen is unloaded, so the marks stay visible while it is
            // open.
            _viewed.ForEach(tracker => tracker.ClearRecentlyUnlockedNinjaSkills());
            _scene.Clear();
            _content.Dispose();
        }

        public override void Draw(GameTime gameTime) { _scene.Draw(); }
    }
}

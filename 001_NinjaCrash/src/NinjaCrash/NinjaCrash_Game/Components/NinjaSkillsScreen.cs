using System;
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
        private const string ParametersAssetName = "gameparameters#parameters\\ninjaskillsscreen";

        private PlayerIndex _playerIndex;
        private ContentManager _content;
        private Scene _scene;
        private Audio _audio;
        private Timeline _timeline;
        private NinjaSkillsScreenParameters _parameters;
        private Renderable[][] _icons;
        private Renderable[][] _recentlyUnlockedIcons;
        private Renderable _selector;
        private Renderable _description;
        private Renderable _progressBar;
        private Renderable _playerIcon;
        private BitmapText _skillProgress;
        private int _row;
        private int _column;
        private readonly bool[] _viewed = new bool[4];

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
            _parameters = _content.Load<NinjaSkillsScreenParameters>(ParametersAssetName);
            _scene = new Scene(GraphicsDevice, _content);
            foreach (IRenderableTemplate background in _parameters.Backgrounds)
            {
                _scene.Add(background, SceneDepth.Background);
            }
            _icons = new Renderable[_parameters.Skills.Length][];
            _recentlyUnlockedIcons = new Renderable[_parameters.Skills.Length][];
            for (int row = 0; row < _icons.Length; row++)
            {
                _icons[row] = new Renderable[_parameters.Skills[row].Length];
                _recentlyUnlockedIcons[row] = new Renderable[_parameters.Skills[row].Length];
            }
            _skillProgress = _scene.Add(_parameters.SkillProgressFont, SceneDepth.HUD);
            _selector = _scene.Add(_parameters.Selector.Renderable, SceneDepth.HUD);
            _timeline = new Timeline();
            _timeline.AddEvent(ToggleSelectorVisibility, _parameters.Selector.FlashPeriod, true);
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
            GameProgressTracker tracker = GameProgressTracker.FromPlayerIndex(playerIndex);
            _playerIndex = playerIndex;
            _viewed[(int)playerIndex] = tracker != null;
            for (int row = 0; row < _icons.Length; row++)
            {
                for (int column = 0; column < _icons[row].Length; column++)
                {
                    NinjaSkillsScreenParameters.SkillParameters skill = _parameters.Skills[row][column];
                    bool unlocked = tracker != null && tracker.IsNinjaSkillUnlocked(skill.Key);
                    DisposeRenderable(_icons[row][column]);
                    _icons[row][column] = Add(unlocked ? skill.UnlockedIcon : skill.LockedIcon, skill.Position);
                    DisposeRenderable(_recentlyUnlockedIcons[row][column]);
                    _recentlyUnlockedIcons[row][column] = tracker != null && tracker.IsNinjaSkillRecentlyUnlocked(skill.Key)
                        ? Add(_parameters.RecentlyUnlockedIcon, skill.Position) : null;
                }
            }
            int unlockedCount = tracker != null ? tracker.UnlockedNinjaSkillCount : 0;
            IRenderableTemplate[] progressBars = _parameters.ProgressBar.Renderables;
            DisposeRenderable(_progressBar);
            _progressBar = Add(progressBars[unlockedCount * (progressBars.Length - 1) / (int)NinjaSkill.Count], _parameters.ProgressBar.Position);
            DisposeRenderable(_playerIcon);
            _playerIcon = Add(_parameters.PlayerIcons.Renderables[(int)playerIndex], _parameters.PlayerIcons.Position);
            Select(_row, _column);
        }

        private void Select(int row, int column)
        {
            _row = row;
            _column = column;
            NinjaSkillsScreenParameters.SkillParameters skill = _parameters.Skills[row][column];
            _selector.Position = skill.Position;
            DisposeRenderable(_description);
            _description = Add(skill.Description, _parameters.DescriptionsPosition);

            GameProgressTracker tracker = GameProgressTracker.FromPlayerIndex(_playerIndex);
            int target = 0;
            int progress = tracker != null ? tracker.GetNinjaSkillProgress(skill.Key, out target) : 0;
            _skillProgress.Text = target > 1 ? string.Format("{0}/{1}", Math.Min(progress, target), target) : string.Empty;
        }

        private Renderable Add(IRenderableTemplate template, Vector2 position)
        {
            Renderable renderable = _scene.Add(template, SceneDepth.HUD);
            renderable.Position = position;
            return renderable;
        }

        private static void DisposeRenderable(Renderable renderable)
        {
            if (renderable != null) { renderable.Dispose(); }
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _timeline.AddTime(elapsedSeconds);
            _scene.Update(elapsedSeconds);

            foreach (GamePadInputSource input in GamePadInputSource.All)
            {
                bool cancel = input.IsButtonPressed(Buttons.B) || input.IsButtonPressed(Buttons.Back);
                bool up = input.IsUpPressed, down = input.IsDownPressed, left = input.IsLeftPressed, right = input.IsRightPressed;
                if (!(cancel || up || down || left || right || input.IsButtonPressed(Buttons.A)) ||
                    (input.PlayerIndex != _playerIndex && GameProgressTracker.FromPlayerIndex(input.PlayerIndex) == null))
                {
                    continue;
                }
                if (input.PlayerIndex != _playerIndex)
                {
                    ShowPlayer(input.PlayerIndex);
                }

                NinjaSkillsScreenParameters.SelectorParameters.MovementSoundsParameters sounds = _parameters.Selector.MovementSounds;
                if (cancel)
                {
                    if (Closed != null) { Closed(this, EventArgs.Empty); }
                }
                else if (up && _row > 0)
                {
                    Select(_row - 1, Math.Min(_column, _parameters.Skills[_row - 1].Length - 1));
                    _audio.Play(sounds.Up);
                }
                else if (down && _row < _parameters.Skills.Length - 1)
                {
                    Select(_row + 1, Math.Min(_column, _parameters.Skills[_row + 1].Length - 1));
                    _audio.Play(sounds.Down);
                }
                else if (left && _column > 0)
                {
                    Select(_row, _column - 1);
                    _audio.Play(sounds.Left);
                }
                else if (right && _column < _parameters.Skills[_row].Length - 1)
                {
                    Select(_row, _column + 1);
                    _audio.Play(sounds.Right);
                }
                break;
            }
        }

        private void ToggleSelectorVisibility() { _selector.Visible = !_selector.Visible; }

        protected override void UnloadContent()
        {
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
            {
                GameProgressTracker tracker = GameProgressTracker.FromPlayerIndex(playerIndex);
                if (_viewed[(int)playerIndex] && tracker != null) { tracker.ClearRecentlyUnlockedNinjaSkills(); }
            }
            _scene.Clear();
            _content.Dispose();
        }

        public override void Draw(GameTime gameTime) { _scene.Draw(); }
    }
}

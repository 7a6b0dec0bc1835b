using System;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Game.GameEntities.Effects;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Game.GameEntities.Projectiles;
using NinjaCrash.Game.Gui;
using NinjaCrash.Templates;
using NinjaCrash.Templates.GameEntities;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.Video;
using NinjaCrash.Time;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal abstract partial class Match : DrawableGameComponent
    {
        static Match() { _random = new Random(); }

        public PlayerIndex InitiatingPlayer { get { return _initiatingPlayer; } }
        public LevelId Level { get { return _context.LevelTemplate.Key; } }
        public string LevelTemplateAssetName { get { return _levelTemplateAssetName; } }
        public GameType GameType { get { return _context.GameType; } }
        public bool FriendlyFire { get { return _context.FriendlyFire; } }
        public World World { get { return _context.World; } }

        public const string ParametersAssetName = "parameters\\match";

        protected static readonly Random _random;

        protected PlayerIndex _initiatingPlayer;
        protected GameContext _context;
        protected ContentManager _content;
        protected Audio _audio;
        protected Scene _scene;
        protected MatchParameters _parameters;
        protected NinjaParameters _ninjaParameters;
        protected LevelTemplate _level;
        protected Menu _pauseMenu;
        protected readonly List<Contender> _contenders = new List<Contender>();
        protected bool _playersEnabled;

        private readonly string _levelTemplateAssetName;
        private readonly GameType _gameType;
        private readonly bool _friendlyFire;
        private readonly List<DrawableGameComponent> _overlays = new List<DrawableGameComponent>();
        private readonly HashSet<IProjectile> _suicideBombs = new HashSet<IProjectile>();
        private StaticImageTemplate _pauseOverlayTemplate;
        private Renderable _pauseOverlay;
        private PlayerIndex _pausingPlayer;
        private bool _paused;

        public event EventHandler<Match, EventArgs> Exited;

        protected Match(Microsoft.Xna.Framework.Game game, PlayerIndex initiatingPlayer, string levelTemplateAssetName, GameType gameType, bool friendlyFire)
            : base(game)
        {
            _initiatingPlayer = initiatingPlayer;
            _levelTemplateAssetName = levelTemplateAssetName;
            _gameType = gameType;
            _friendlyFire = friendlyFire;
        }

        // Called once the world, scene and level entities exist (at load and at each restart).
        protected abstract void OnBegin();

        protected virtual void OnContenderKilled(Contender victim, Contender killer, ref NinjaStateSnapshot priorState, NinjaKilledEventArgs e) { }

        // Called after each unpaused update of the world.
        protected virtual void OnMatchUpdate(float elapsedSeconds) { }

        protected virtual bool CanPause { get { return true; } }

        protected override void LoadContent()
        {
            _content = new ArchiveContentManager(Game.Services, "Content");
            _audio = (Audio)Game.Services.GetService(typeof(Audio));
            _parameters = _content.Load<MatchParameters>("gameparameters#" + ParametersAssetName);
            _ninjaParameters = _content.Load<NinjaParameters>("gameparameters#" + Ninja.ParametersAssetName);
            _level = _content.Load<LevelTemplate>(_levelTemplateAssetName);
            _pauseOverlayTemplate = new StaticImageTemplate
            {
                Region = new Rectangle(0, 0, Scene.VirtualWidth, Scene.VirtualHeight),
                Color = _parameters.Pause.OverlayColor
            };

            _scene = new Scene(GraphicsDevice, _content);
            _context = new GameContext(_content, GraphicsDevice, new World(_parameters.GravitationalAcceleration), _scene, _audio,
                new GameEntityManager(), new Timeline(), _gameType, _friendlyFire);
            _context.LevelTemplate = _level;
            Begin();

            if (LaunchParameters.DrawFixtures)
                _overlays.Add(new PhysicsOverlay(Game, _context.World));
            if (LaunchParameters.DrawNavGraph)
                _overlays.Add(new NavGraphOverlay(Game, _context.NavigationGraph, Color.Yellow));
            foreach (DrawableGameComponent overlay in _overlays)
            {
                overlay.DrawOrder = DrawOrder + 1;
                overlay.Visible = Visible;
                Game.Components.Add(overlay);
            }
        }

        protected override void UnloadContent()
        {
            foreach (DrawableGameComponent overlay in _overlays)
            {
                Game.Components.Remove(overlay);
                overlay.Dispose();
            }
            End();
            _audio.StopMusic();
            _audio.MusicVolumeFactor = 1f;
            _content.Dispose();
        }

        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            base.OnEnabledChanged(sender, args);
            if (Enabled)
            {
                _audio.MusicVolumeFactor = _level.MusicVolume;
                _audio.PlayMusic(_level.MusicAssetName);
            }
        }

        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);
            foreach (DrawableGameComponent overlay in _overlays)
                overlay.Visible = Visible;
        }

        // Builds the level in the scene and world, then lets the match add its contenders.
        private void Begin()
        {
            foreach (IRenderableTemplate background in _level.Backgrounds)
                _scene.Add(background, SceneDepth.Background);
            foreach (IRenderableTemplate foreground in _level.Foregrounds)
                _scene.Add(foreground, SceneDepth.Foreground);
            foreach (IGameEntityTemplate template in _level.GameEntities)
                _context.GameEntities.Add(template);
            _context.NavigationGraph = NavigationGraph.Build(_context.World, _level.VerticalWorldWrap);

            _paused = false;
            _playersEnabled = false;
            OnBegin();
        }

        private void End()
        {
            foreach (Contender contender in _contenders)
                contender.Player.Dispose();
            _contenders.Clear();
            _suicideBombs.Clear();
            _context.GameEntities.Clear();
            _context.Timeline.Clear();
            _scene.Clear();
        }

        protected void Restart()
        {
            if (_paused)
                Resume();
            End();
            Begin();
        }

        protected void Quit()
        {
            if (_paused)
                Resume();
            if (Exited != null)
                Exited(this, EventArgs.Empty);
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (_paused)
            {
                _pauseMenu.Update(GamePadInputSource.FromPlayerIndex(_pausingPlayer), elapsedSeconds);
                return;
            }

            if (CanPause)
            {
                foreach (Contender contender in _contenders)
                {
                    if (contender.Player is LocalPlayer && GamePadInputSource.FromPlayerIndex(contender.PlayerIndex).IsButtonPressed(Buttons.Start))
                    {
                        Pause(contender.PlayerIndex);
                        return;
                    }
                }
            }

            if (_playersEnabled)
            {
                foreach (Contender contender in _contenders)
                    contender.Player.PreWorldStepUpdate(elapsedSeconds);
            }
            _context.GameEntities.Update(elapsedSeconds);
            if (_playersEnabled)
            {
                foreach (Contender contender in _contenders)
                    contender.Player.PostWorldStepUpdate(elapsedSeconds);
            }

            OnMatchUpdate(elapsedSeconds);
            _scene.Update(elapsedSeconds);
        }

        public override void Draw(GameTime gameTime)
        {
            _scene.Draw();
        }

        protected virtual void Pause(PlayerIndex playerIndex)
        {
            _paused = true;
            _pausingPlayer = playerIndex;
            foreach (Contender contender in _contenders)
            {
                LocalPlayer localPlayer = contender.Player as LocalPlayer;
                if (localPlayer != null)
                    localPlayer.StopVibration();
            }
            _audio.Pause();
            _audio.MusicVolumeFactor = _level.MusicVolume * _parameters.Pause.VolumeFactor;
            _pauseOverlay = _scene.Add(_pauseOverlayTemplate, SceneDepth.HUD);
            _pauseMenu.Show();
        }

        protected void Resume()
        {
            _pauseMenu.Hide();
            _pauseOverlay.Dispose();
            _audio.MusicVolumeFactor = _level.MusicVolume;
            _audio.Resume();
            _paused = false;
        }

        protected Contender AddContender(PlayerIndex playerIndex, int characterIndex, int team, int lives, int lanternCount)
        {
            Contender contender = new Contender(playerIndex, characterIndex, team, lives, lanternCount);
            _contenders.Add(contender);
            return contender;
        }

        // Gives the contender its ninja at the position (meters); its player, if any, takes control of it.
        protected Ninja SpawnNinja(Contender contender, Vector2 position)
        {
            Ninja ninja = new Ninja(_context, contender.CharacterIndex, contender.Team, contender.LanternCount, position);
            ninja.UserData = contender;
            ninja.Killed += ninja_Killed;
            ninja.PowerupCollected += ninja_PowerupCollected;
            ninja.PowerupUsed += ninja_PowerupUsed;
            ninja.LanternBuilt += ninja_LanternBuilt;
            ninja.LanternCollected += ninja_LanternCollected;
            _context.GameEntities.Add(ninja);
            contender.Ninja = ninja;
            if (contender.Player != null)
                contender.Player.Ninja = ninja;
            return ninja;
        }

        protected void QueueRespawn(Contender contender)
        {
            _context.Timeline.AddEvent(() => contender.Ninja.Respawn(_level.SpawnPoints[_random.Next(_level.SpawnPoints.Length)]),
                _ninjaParameters.Respawn.WaitPeriod);
        }

        private void ninja_Killed(Ninja sender, ref NinjaStateSnapshot priorState, NinjaKilledEventArgs e)
        {
            Contender victim = (Contender)sender.UserData;
            Contender killer = e.Attacker == null ? null : e.Attacker.UserData as Contender;

            if (killer == victim && e.HazardType == HazardType.Explosion)
            {
                _suicideBombs.Add(e.Projectile);
                GameProgressTracker tracker = GetProgressTracker(victim);
                if (tracker != null && e.Projectile.KillCount > 1)
                    tracker.OnKamikazeKill();
            }

            if (victim.Lives > 0)
                victim.Lives--;
            OnContenderKilled(victim, killer, ref priorState, e);
            if (victim.Lives != 0)
                QueueRespawn(victim);
        }

        private void ninja_PowerupCollected(Ninja ninja, PowerupType powerup)
        {
            Contender contender = (Contender)ninja.UserData;
            if (powerup == PowerupType.ExtraLife && contender.Lives > 0)
                contender.Lives++;
        }

        private void ninja_PowerupUsed(Ninja ninja, PowerupType powerup)
        {
            GameProgressTracker tracker = GetProgressTracker((Contender)ninja.UserData);
            if (tracker != null)
                tracker.OnPowerupUsed(powerup);
        }

        private void ninja_LanternBuilt(Ninja ninja)
        {
            GameProgressTracker tracker = GetProgressTracker((Contender)ninja.UserData);
            if (tracker != null)
                tracker.OnLanternBuilt();
        }

        private void ninja_LanternCollected(Ninja ninja)
        {
            GameProgressTracker tracker = GetProgressTracker((Contender)ninja.UserData);
            if (tracker != null)
                tracker.OnLanternCollected();
        }

        // Counts an enemy killed by a contender: towards its kill multiplier, which ends when no kill follows within the
        // expiry length, and the deeds its gamer's progress tracker counts.
        protected void CountKill(Contender killer, ref NinjaStateSnapshot victimPriorState, NinjaKilledEventArgs e)
        {
            MatchParameters.OverheadMessageParameters[] multipliers = _parameters.KillMultipliers.Multipliers;
            GameProgressTracker tracker = GetProgressTracker(killer);

            _context.Timeline.CancelEvent(killer.EndKillMultiplier);
            _context.Timeline.AddEvent(killer.EndKillMultiplier, _parameters.KillMultipliers.ExpiryLength);
            killer.KillMultiplierCount++;

            int index = Math.Min(killer.KillMultiplierCount - 2, multipliers.Length - 1);
            if (index >= 0)
            {
                ShowOverheadMessage(multipliers[index], killer.Ninja.Position);
                if (tracker != null && index == multipliers.Length - 1)
                    tracker.OnGreatestKillMultiplierAchieved();
            }

            if (tracker == null)
                return;
            tracker.OnEnemyKilled();
            NinjaStateSnapshot killerState = e.Projectile != null ? e.Projectile.OwnerState : killer.Ninja.CreateStateSnapshot();
            if (killerState.Falling)
                tracker.OnEnemyKilledWhilstFalling();
            else if (killerState.LanternCount == 0 && (killerState.State == NinjaState.Walking || killerState.State == NinjaState.BuildingLantern))
                tracker.OnEnemyKilledWhilstGroundedWithNoLanterns();
            if (e.Cause == CauseOfDeath.Attack && victimPriorState.Falling)
                tracker.OnFallingEnemyKicked();
            if (e.HazardType == HazardType.Explosion)
            {
                bool ownerKilled = _suicideBombs.Contains(e.Projectile);
                tracker.OnEnemiesKilledByOneBomb(ownerKilled ? e.Projectile.KillCount - 1 : e.Projectile.KillCount);
                if (ownerKilled)
                    tracker.OnKamikazeKill();
            }
        }

        protected GameProgressTracker GetProgressTracker(Contender contender)
        {
            return contender.Player is LocalPlayer ? GameProgressTracker.FromPlayerIndex(contender.PlayerIndex) : null;
        }

        // Shows a message for its duration, then closes it (playing its close animation, if any) and calls onClosed.
        protected void ShowMessage(MatchParameters.SpriteMessageParameters message, Action onClosed)
        {
            Renderable renderable = _scene.Add(message.Renderable, SceneDepth.HUD);
            _audio.Play(message.SoundEffect);
            _context.Timeline.AddEvent(() => _audio.Play(message.SoundEffect2), message.SoundEffect2Delay);
            _context.Timeline.AddEvent(() =>
            {
                SpriteInstance sprite = renderable as SpriteInstance;
                if (sprite != null && message.CloseAnimationName != null)
                {
                    sprite.Play(new StringId(message.CloseAnimationName), false);
                    _context.Timeline.AddEvent(sprite.Dispose, sprite.AnimationDuration / sprite.PlaybackRate);
                }
                else
                {
                    renderable.Dispose();
                }
                if (onClosed != null)
                    onClosed();
            }, message.Duration);
        }

        // Shows a message over a point of the world (meters).
        protected void ShowOverheadMessage(MatchParameters.OverheadMessageParameters message, Vector2 position)
        {
            _context.GameEntities.Add(new StationaryEffect(_context, message.Sprite, SceneDepth.Effects, position));
            _audio.Play(message.SoundEffect);
        }

        #region Nested Types

        public sealed partial class Contender
        {
            public void EndKillMultiplier() { KillMultiplierCount = 0; }

            public Contender(PlayerIndex playerIndex, int characterIndex, int team, int lives, int lanternCount)
            {
                PlayerIndex = playerIndex;
                CharacterIndex = characterIndex;
                Team = team;
                Lives = lives;
                LanternCount = lanternCount;
            }

            public PlayerIndex PlayerIndex { get; private set; }
            public int CharacterIndex { get; private set; }
            public int Team { get; private set; }
            public int LanternCount { get; private set; }
            public Player Player { get; set; }
            public Ninja Ninja { get; set; }
            public int Score { get; set; }
            // Lives left, counting the current ninja; negative for no limit.
            public int Lives { get; set; }
            public int KillMultiplierCount { get; set; }
        }
        #endregion
    }
}

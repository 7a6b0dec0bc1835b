/*
 * Base for every match. LoadContent builds a GameContext (physics world, scene, entity manager and
 * timeline) for the level template and calls Begin. Begin adds the level's renderables and
 * entities, builds the navigation graph and calls the subclass's OnBegin. Update handles pausing,
 * then runs players' pre-step input, the entity update, players' post-step work and OnMatchUpdate.
 * SpawnNinja wires each ninja's events to lives, respawns, OnContenderKilled and progress
 * tracking. End clears contenders, entities and timeline, so Restart can run Begin again on the
 * same context.
 */
using System;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Game.GameEntities.Effects;
using NinjaCrash.Game.GameEntities.Hazards;
using NinjaCrash.Game.Gui;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.Video;
using NinjaCrash.Time;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal abstract partial class Match : DrawableGameComponent
    {
        /// <summary>
        /// The shared random is used for respawn points and by subclasses.
        /// </summary>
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
        /// <summary>
        /// Every contender in the match, local players and AI alike.
        /// </summary>
        protected readonly List<Contender> _contenders = new();
        /// <summary>
        /// Players receive update calls only while this is true; subclasses set it once the ready
        /// message closes.
        /// </summary>
        protected bool _playersEnabled;

        private readonly string _levelTemplateAssetName;
        private readonly GameType _gameType;
        private readonly bool _friendlyFire;
        private readonly List<DrawableGameComponent> _overlays = new();
        /// <summary>
        /// Bombs whose thrower died in their own blast. CountKill uses this set to leave the
        /// thrower out of the bomb's kill count.
        /// </summary>
        private readonly HashSet<object> _suicideBombs = new();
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

        protected abstract void OnBegin();

        protected abstract void OnContenderKilled(Contender victim, Contender killer, ref NinjaStateSnapshot priorState, NinjaKilledEventArgs e);

        protected abstract void OnMatchUpdate(float elapsedSeconds);

        protected virtual bool CanPause => true;

        protected override void LoadContent()
        {
            _content = new ArchiveContentManager(Game.Services, "Content");
            _audio = (Audio)Game.Services.GetService(typeof(Audio));
            _parameters = _content.Load<MatchParameters>("gameparameters#" + ParametersAssetName);
            _ninjaParameters = _content.Load<NinjaParameters>("gameparameters#" + Ninja.ParametersAssetName);
            _level = _content.Load<LevelTemplate>(_levelTemplateAssetName);
            _scene = new Scene(GraphicsDevice, _content);
            _context = new GameContext(_content, GraphicsDevice, new World(_parameters.GravitationalAcceleration), _scene, _audio,
                new GameEntityManager(), new Timeline(), _gameType, _friendlyFire) { LevelTemplate = _level };
            // Begin runs before the overlays are made, so the navigation graph overlay gets a
            // built graph.
            Begin();
            if (LaunchParameters.DrawFixtures)
                _overlays.Add(new PhysicsOverlay(Game, _context.World));
            if (LaunchParameters.DrawNavGraph)
                _overlays.Add(new NavGraphOverlay(Game, _context.NavigationGraph, Color.Yellow));
            _overlays.ForEach(o => o.Initialize());
        }

        protected override void UnloadContent()
        {
            _overlays.ForEach(o => o.Dispose());
            // Contenders and entities are cleared before the content they use is disposed.
            End();
            _audio.StopMusic();
            _audio.MusicVolumeFactor = 1f;
            _content.Dispose();
        }

        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            base.OnEnabledChanged(sender, args);
            // The level's music starts again whenever the match is enabled, for example when
            // NCGame enables it after loading.
            if (Enabled)
            {
                _audio.MusicVolumeFactor = _level.MusicVolume;
                _audio.PlayMusic(_level.MusicAssetName);
            }
        }

        private void Begin()
        {
            foreach (var background in _level.Backgrounds)
                _scene.Add(background, SceneDepth.Background);
            foreach (var foreground in _level.Foregrounds)
                _scene.Add(foreground, SceneDepth.Foreground);
            foreach (var template in _level.GameEntities)
                _context.GameEntities.Add(template);
            // Built from the physics world after the level's entities have been added.
            _context.NavigationGraph = NavigationGraph.Build(_context.World, _level.VerticalWorldWrap);
            _playersEnabled = false;
            OnBegin();
        }

        private void End()
        {
            // Each contender's player is disposed; LocalPlayer stops its vibration this way.
            _contenders.ForEach(c => c.Player.Dispose());
            _contenders.Clear();
            _suicideBombs.Clear();
            _context.GameEntities.Clear();
            _context.Timeline.Clear();
            _scene.Clear();
        }

        protected void Restart()
        {
            // Resuming first removes the pause overlay and restores audio before everything is
            // torn down.
            if (_paused)
                Resume();
            End();
            Begin();
        }

        protected void Quit()
        {
            if (_paused)
                Resume();
            Exited?.Invoke(this, EventArgs.Empty);
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (_paused)
            {
                _pauseMenu.Update(GamePadInputSource.FromPlayerIndex(_pausingPlayer), elapsedSeconds);
                return;
            }
            // Only local contenders can pause, and only while CanPause. The pausing pad then
            // drives the pause menu.
            var pausing = _contenders.Find(c => CanPause && c.Player is LocalPlayer
                && GamePadInputSource.FromPlayerIndex(c.PlayerIndex).IsButtonPressed(Buttons.Start));
            if (pausing != null)
            {
                Pause(pausing.PlayerIndex);
                return;
            }
            // Players give input before the entities update and react after it.
            if (_playersEnabled)
                _contenders.ForEach(c => c.Player.PreWorldStepUpdate(elapsedSeconds));
            _context.GameEntities.Update(elapsedSeconds);
            if (_playersEnabled)
                _contenders.ForEach(c => c.Player.PostWorldStepUpdate(elapsedSeconds));
            OnMatchUpdate(elapsedSeconds);
            _scene.Update(elapsedSeconds);
        }

        public override void Draw(GameTime gameTime)
        {
            _scene.Draw();
            _overlays.ForEach(o => o.Draw(gameTime));
        }

        protected virtual void Pause(PlayerIndex playerIndex)
        {
            _paused = true;
            _pausingPlayer = playerIndex;
            _contenders.ForEach(c => (c.Player as LocalPlayer)?.StopVibration());
            _audio.Pause();
            // Music is ducked while paused and restored by Resume.
            _audio.MusicVolumeFactor = _level.MusicVolume * _parameters.Pause.VolumeFactor;
            _pauseOverlay = _scene.Add(new StaticImageTemplate
            {
                Region = new Rectangle(0, 0, Scene.VirtualWidth, Scene.VirtualHeight),
                Color = _parameters.Pause.OverlayColor
            }, SceneDepth.HUD);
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

        protected Menu CreateMenu(MenuTemplate template)
        {
            var menu = new Menu(_content, _scene, _audio, template);
            menu.SelectionMade += menu_SelectionMade;
            return menu;
        }

        private void menu_SelectionMade(Menu sender, EventArgs e)
        {
            // Every menu made by CreateMenu shares this mapping: id 0 resumes, 1 restarts,
            // anything else quits.
            if (sender.SelectedId == 0)
                Resume();
            else if (sender.SelectedId == 1)
                Restart();
            else
                Quit();
        }

        protected Renderable AddHudRenderable(IRenderableTemplate template, Vector2 position)
        {
            var renderable = _scene.Add(template, SceneDepth.HUD);
            renderable.Position = position;
            return renderable;
        }

        protected Contender AddContender(PlayerIndex playerIndex, int characterIndex, int team, int lives, int lanternCount)
        {
            var contender = new Contender { PlayerIndex = playerIndex, CharacterIndex = characterIndex, Team = team, Lives = lives, LanternCount = lanternCount };
            _contenders.Add(contender);
            return contender;
        }

        protected Ninja SpawnNinja(Contender contender, Vector2 position)
        {
            var ninja = new Ninja(_context, contender.CharacterIndex, contender.Team, contender.LanternCount, position) { UserData = contender };
            // Runs for every death of this ninja.
            ninja.Killed += (Ninja sender, ref NinjaStateSnapshot priorState, NinjaKilledEventArgs e) =>
            {
                // Once the match is over (it can no longer be paused), deaths count no more.
                if (!CanPause)
                    return;
                // The killer is whichever contender owns the attacking ninja, or null.
                var killer = e.Attacker?.UserData as Contender;
                // A blast that kills its own thrower is recorded. A KillCount above 1 means at
                // least one enemy died too, which counts as a kamikaze kill.
                if (killer == contender && e.HazardType == HazardType.Explosion)
                {
                    _suicideBombs.Add(e.Projectile);
                    if (e.Projectile.KillCount > 1)
                        GetProgressTracker(contender)?.OnKamikazeKill();
                }
                // Negative (unlimited) and zero counts are left unchanged.
                if (contender.Lives > 0)
                    contender.Lives--;
                OnContenderKilled(contender, killer, ref priorState, e);
                // Respawns unless out of lives; an unlimited count always respawns.
                if (contender.Lives != 0)
                    QueueRespawn(contender);
            };
            // An extra life counts only when lives are limited and some remain.
            ninja.PowerupCollected += (sender, powerup) => { if (powerup == PowerupType.ExtraLife && contender.Lives > 0) contender.Lives++; };
            ninja.PowerupUsed += (sender, powerup) => GetProgressTracker(contender)?.OnPowerupUsed(powerup);
            ninja.LanternBuilt += sender => GetProgressTracker(contender)?.OnLanternBuilt();
            ninja.LanternCollected += sender => GetProgressTracker(contender)?.OnLanternCollected();
            _context.GameEntities.Add(ninja);
            contender.Ninja = ninja;
            // A player created before its ninja is handed it here.
            contender.Player?.Ninja = ninja;
            return ninja;
        }

        protected void QueueRespawn(Contender contender)
        {
            // The spawn point is chosen at random when the respawn fires.
            _context.Timeline.AddEvent(() => contender.Ninja.Respawn(_level.SpawnPoints[_random.Next(_level.SpawnPoints.Length)]),
                _ninjaParameters.Respawn.WaitPeriod);
        }

        protected void CountKill(Contender killer, ref NinjaStateSnapshot victimPriorState, NinjaKilledEventArgs e)
        {
            var multipliers = _parameters.KillMultipliers.Multipliers;
            var tracker = GetProgressTracker(killer);
            // Every kill restarts the expiry window; EndKillMultiplier resets the count when it
            // lapses.
            _context.Timeline.CancelEvent(killer.EndKillMultiplier);
            _context.Timeline.AddEvent(killer.EndKillMultiplier, _parameters.KillMultipliers.ExpiryLength);
            // With 3 multiplier messages: the first kill shows none (-1), the second index 0, the
            // third 1, and the fourth onward index 2, the greatest, which also reports an
            // achievement.
            int index = Math.Min(++killer.KillMultiplierCount - 2, multipliers.Length - 1);
            if (index >= 0)
            {
                ShowOverheadMessage(multipliers[index], killer.Ninja.Position);
                if (index == multipliers.Length - 1)
                    tracker?.OnGreatestKillMultiplierAchieved();
            }
            if (tracker == null)
                return;
            tracker.OnEnemyKilled();
            // For projectile kills the thrower's state when the projectile was launched is used,
            // otherwise the killer's state now.
            var killerState = e.Projectile != null ? e.Projectile.OwnerState : killer.Ninja.CreateStateSnapshot();
            // Falling takes priority over the grounded-without-lanterns check.
            if (killerState.Falling)
                tracker.OnEnemyKilledWhilstFalling();
            else if (killerState.LanternCount == 0 && killerState.State is NinjaState.Walking or NinjaState.BuildingLantern)
                tracker.OnEnemyKilledWhilstGroundedWithNoLanterns();
            // Only a kick that kills a falling victim counts.
            if (e.Cause == CauseOfDeath.Attack && victimPriorState.Falling)
                tracker.OnFallingEnemyKicked();
            if (e.HazardType == HazardType.Explosion)
            {
                // A bomb that also killed its thrower counts one fewer enemy and adds a kamikaze
                // kill.
                bool ownerKilled = _suicideBombs.Contains(e.Projectile);
                tracker.OnEnemiesKilledByOneBomb(ownerKilled ? e.Projectile.KillCount - 1 : e.Projectile.KillCount);
                if (ownerKilled)
                    tracker.OnKamikazeKill();
            }
        }

        /// <summary>
        /// Only local players have progress trackers.
        /// </summary>
        protected GameProgressTracker GetProgressTracker(Contender contender) =>
            contender.Player is LocalPlayer ? GameProgressTracker.FromPlayerIndex(contender.PlayerIndex) : null;

        protected void ShowMessage(MatchParameters.SpriteMessageParameters message, Action onClosed)
        {
            var renderable = _scene.Add(message.Renderable, SceneDepth.HUD);
            _audio.Play(message.SoundEffect);
            // The message is removed after Duration and then its callback runs, which lets callers
            // chain messages.
            _context.Timeline.AddEvent(() =>
            {
                renderable.Dispose();
                onClosed?.Invoke();
            }, message.Duration);
        }

        protected void ShowOverheadMessage(MatchParameters.OverheadMessageParameters message, Vector2 position)
        {
            _context.GameEntities.Add(new StationaryEffect(_context, message.Sprite, SceneDepth.Effects, position));
            _audio.Play(message.SoundEffect);
        }

        #region Nested Types

        public sealed partial class Contender
        {
            public void EndKillMultiplier() { KillMultiplierCount = 0; }

            public PlayerIndex PlayerIndex;
            public int CharacterIndex, Team, LanternCount, Score, KillMultiplierCount;
            // < 0: no limit
            public int Lives;
            public Player Player;
            public Ninja Ninja;
        }
        #endregion
    }
}

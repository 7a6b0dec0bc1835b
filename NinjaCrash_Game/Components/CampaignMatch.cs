/*
 * A campaign level, built on Match. One or two local players on the Ninja team fight AI enemies on
 * the Undead team. OnBegin adds the players and enables them after the ready message. Each update
 * lets a second pad join with Start, spawns enemies from the difficulty's list with at most
 * MaxSimultaneousEnemies alive or pending, and checks for the end. The level is lost when no
 * player has lives left or a living ninja. It is won when every listed enemy has spawned and died
 * and any Cheddarmancer is defeated; then progress is reported and LevelCompleted is raised after
 * a delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Circus;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Game.GameEntities.Effects;
using NinjaCrash.Game.Gui;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.Video;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class CampaignMatch : Match
    {
        /// <summary>
        /// The requested difficulty. Difficulty clamps it to the last level the template defines.
        /// </summary>
        private readonly int _difficultyLevel;
        private readonly List<Contender> _players = new List<Contender>();
        /// <summary>
        /// Players who died at least once, reported to the progress tracker when the level is
        /// completed.
        /// </summary>
        private readonly HashSet<Contender> _crashedPlayers = new HashSet<Contender>();
        private readonly List<PlayerHud> _playerHuds = new List<PlayerHud>();
        /// <summary>
        /// Background loads for enemy skins, started in OnBegin and joined at the next Update.
        /// </summary>
        private readonly List<SkinLoader> _skinLoaders = new List<SkinLoader>();
        /// <summary>
        /// The second player's pad, or null until someone joins.
        /// </summary>
        private PlayerIndex? _contender2;
        private Menu _matchLostMenu;
        private Renderable _secondPlayerJoinPrompt;
        private Renderable _enemyCountDownBackDrop;
        private BitmapText _enemyCountDownCounter;
        private KeyFrameTween _enemyCountDownScale;
        private Cheddarmancer _cheddarmancer;
        /// <summary>
        /// _nextEnemy indexes Difficulty.Enemies; _pendingSpawns counts enemies announced by an
        /// effect but not yet created.
        /// </summary>
        private int _nextEnemy, _pendingSpawns, _enemiesKilled;
        private bool _levelWon, _levelLost;

        public event NinjaCrash.EventHandler<CampaignMatch, EventArgs> LevelCompleted;

        public CampaignMatch(Microsoft.Xna.Framework.Game game, PlayerIndex initiatingPlayer, PlayerIndex? contender2, string levelTemplateAssetName, int difficultyLevel)
            : base(game, initiatingPlayer, levelTemplateAssetName, GameType.Campaign, false)
        {
            _contender2 = contender2;
            _difficultyLevel = difficultyLevel;
        }

        public int DifficultyLevel { get { return _context.CampaignDifficultyLevel; } }

        private void pauseMenu_SelectionCancelled(Menu sender, EventArgs e) { Resume(); }

        public PlayerIndex Contender1PlayerIndex { get { return _initiatingPlayer; } }

        public PlayerIndex? Contender2PlayerIndex { get { return _contender2; } }

        private MatchParameters.CampaignParameters Campaign { get { return _parameters.Campaign; } }

        private LevelTemplate.CampaignParameters.DifficultyLevelParameters Difficulty
        {
            // For example, three defined levels and _difficultyLevel 5 use index 2.
            get { return _level.Campaign.DifficultyLevels[Math.Min(_difficultyLevel, _level.Campaign.DifficultyLevels.Length - 1)]; }
        }

        /// <summary>
        /// No pausing once the level is won or lost. Match.SpawnNinja also stops counting deaths at
        /// that point.
        /// </summary>
        protected override bool CanPause { get { return !_levelWon && !_levelLost; } }

        protected override void OnBegin()
        {
            // Stored in the context before any ninja is spawned.
            _context.CampaignDifficultyLevel = _difficultyLevel;
            _pauseMenu = CreateMenu(Campaign.PauseMenu);
            _pauseMenu.SelectionCancelled += pauseMenu_SelectionCancelled;
            _matchLostMenu = CreateMenu(Campaign.MatchLostMenu);
            _players.Clear();
            _crashedPlayers.Clear();
            _playerHuds.Clear();
            // Everything is reset so that Restart runs the level from scratch.
            _nextEnemy = _pendingSpawns = _enemiesKilled = 0;
            _levelWon = _levelLost = false;
            AddPlayer(_initiatingPlayer);
            if (_contender2.HasValue)
                AddPlayer(_contender2.Value);
            _secondPlayerJoinPrompt = _scene.Add(Campaign.SecondPlayerJoinPrompt, SceneDepth.HUD);
            _cheddarmancer = _context.GameEntities.GetEntities<Cheddarmancer>().FirstOrDefault();
            // Players stay disabled until the GetReady message closes. The Start message and the
            // first enemy count-down then follow.
            _context.Timeline.AddEvent(() => ShowMessage(_parameters.Messages.GetReady, () =>
            {
                _playersEnabled = true;
                ShowMessage(_parameters.Messages.Start, null);
                ShowEnemyCountDown();
            }), _parameters.Messages.GetReadyDelay);
            // Enemy skins load while the loading screen shows.
            foreach (int character in Difficulty.EnemyProfiles.Select(profile => profile.CharacterIndex).Distinct())
                _skinLoaders.Add(_players.Exists(player => player.CharacterIndex == character) ? SkinLoader.PreLoaded
                    : new SkinLoader(_content, _ninjaParameters.Characters[character].PlayerSprite));
        }

        private void AddPlayer(PlayerIndex playerIndex)
        {
            // The character comes from PlayableCharacterIndices by join order. Lives come from the
            // campaign's starting count.
            var contender = AddContender(playerIndex, Campaign.PlayableCharacterIndices[_players.Count], (int)Team.Ninja,
                _parameters.StartingLifeCount[(int)GameType.Campaign], Campaign.PlayerLanternCount);
            contender.Player = new LocalPlayer(_context, playerIndex);
            // The first player starts at Player1StartPointIndex and a joiner at
            // Player2StartPointIndex.
            SpawnNinja(contender, _level.SpawnPoints[_players.Count == 0 ? _level.Campaign.Player1StartPointIndex : _level.Campaign.Player2StartPointIndex]).ShowPrompts = true;
            _players.Add(contender);
            var stats = _parameters.Hud.PlayerStats;
            // The HUD layout row is for the maximum campaign player count, and the column is the
            // join order. For example, the second player uses [Max-1][1].
            Vector2 position = stats.Positions[GameConstants.MaxCampaignPlayers - 1][_players.Count - 1];
            var icon = _ninjaParameters.Characters[contender.CharacterIndex].Icon;
            // Spare-life icons use a copy of the static icon cropped to LifeIconRenderableRegion
            // when both exist, otherwise the full icon.
            var image = icon as StaticImageTemplate;
            AddHudRenderable(icon, position + stats.CharacterIcon.Offset);
            _playerHuds.Add(new PlayerHud
            {
                Contender = contender,
                Position = position,
                NoLivesIcon = AddHudRenderable(stats.CharacterIcon.NoLivesRemainingIcon, position + stats.CharacterIcon.Offset),
                ScoreText = (BitmapText)AddHudRenderable(stats.ScoreText, position),
                LifeIcon = image == null || !Campaign.LifeIconRenderableRegion.HasValue ? icon : new StaticImageTemplate
                {
                    ImageAssetName = image.ImageAssetName,
                    Region = Campaign.LifeIconRenderableRegion,
                    Origin = image.Origin,
                    Color = image.Color
                }
            });
            AddHudRenderable(_parameters.Hud.GamePadIcons[(int)playerIndex], position);
        }

        public override void Update(GameTime gameTime)
        {
            // Joins every skin thread before the first match update after OnBegin, so enemy skins
            // are loaded. Later updates find the list empty.
            _skinLoaders.ForEach(loader => loader.Dispose());
            _skinLoaders.Clear();
            base.Update(gameTime);
        }

        protected override void OnMatchUpdate(float elapsedSeconds)
        {
            // The join prompt shows only before a second player joins and while the level is still
            // running.
            _secondPlayerJoinPrompt.Visible = !_contender2.HasValue && CanPause;
            if (_levelLost)
                _matchLostMenu.Update(GamePadInputSource.FromPlayerIndex(_initiatingPlayer), elapsedSeconds);
            else if (_playersEnabled && !_levelWon)
            {
                // The first pad other than the initiator to press Start joins at once.
                var joining = _contender2.HasValue ? null
                    : GamePadInputSource.All.FirstOrDefault(input => input.PlayerIndex != _initiatingPlayer && input.IsButtonPressed(Buttons.Start));
                if (joining != null)
                {
                    _contender2 = joining.PlayerIndex;
                    AddPlayer(joining.PlayerIndex);
                }
                UpdateEnemySpawns();
                CheckForLevelEnd();
            }
            if (_enemyCountDownBackDrop != null)
            {
                _enemyCountDownScale.Update(elapsedSeconds);
                _enemyCountDownCounter.Scale = new Vector2(_enemyCountDownScale.Value);
            }
            UpdateHud();
        }

        private int AliveEnemyCount
        {
            // Undead contenders whose ninja is not dead.
            get { return _contenders.Count(contender => contender.Team == (int)Team.Undead && !contender.Ninja.IsDead); }
        }

        private void UpdateEnemySpawns()
        {
            var campaign = _level.Campaign;
            var enemies = Campaign.Enemies;
            // Counting pending spawns stops over-spawning during SpawnDelay. For example, a
            // maximum of 3 with 2 alive and 1 pending spawns nothing.
            while (_nextEnemy < Difficulty.Enemies.Length && AliveEnemyCount + _pendingSpawns < Difficulty.MaxSimultaneousEnemies)
            {
                // X cycles through the enemy start points; enemy 5 with 2 points uses index 1. Y
                // is random within the spawn altitude range.
                Vector2 position = new Vector2(_level.SpawnPoints[campaign.EnemyStartPointIndices[_nextEnemy % campaign.EnemyStartPointIndices.Length]].X,
                    _random.NextFloat(campaign.MinEnemySpawnAltitude, campaign.MaxEnemySpawnAltitude));
                // The effect offset is given in pixels and converted to metres.
                _context.GameEntities.Add(new StationaryEffect(_context, enemies.SpawnEffect, SceneDepth.Effects,
                    position + Campaign.SpawnRenderableOffset / GameConstants.PixelsPerMeter));
                // Enemies holds indices into EnemyProfiles, so one profile can be reused.
                var profile = Difficulty.EnemyProfiles[Difficulty.Enemies[_nextEnemy++]];
                _pendingSpawns++;
                _context.Timeline.AddEvent(() =>
                {
                    _pendingSpawns--;
                    // Every enemy uses PlayerIndex.Four and one life, so it never respawns.
                    var contender = AddContender(PlayerIndex.Four, profile.CharacterIndex, (int)Team.Undead, 1, profile.LanternCount);
                    Ninja ninja = SpawnNinja(contender, position);
                    // Created disabled. It is enabled after DelayBeforeEnabled only if still
                    // alive, and only then is a tengu spirit added when the profile asks for one.
                    var player = new AIPlayer(_context, ninja, profile.Aptitude) { Enabled = false };
                    contender.Player = player;
                    if (profile.AutoActivatePowerup.HasValue)
                        ninja.CollectPowerup(profile.AutoActivatePowerup.Value);
                    _context.Timeline.AddEvent(() =>
                    {
                        player.Enabled = !ninja.IsDead;
                        if (player.Enabled && profile.TenguSpirit)
                            _context.GameEntities.Add(new TenguSpirit(_context, ninja, ninja.Position + enemies.TenguSpawnOffset));
                    }, enemies.DelayBeforeEnabled);
                }, enemies.SpawnDelay);
            }
        }

        private void CheckForLevelEnd()
        {
            // Lost when no player has lives other than 0 or a living ninja. A negative, unlimited
            // count never loses.
            if (!_players.Exists(player => player.Lives != 0 || !player.Ninja.IsDead))
            {
                _levelLost = true;
                // The failure message shows first, then the lost-match menu.
                ShowMessage(Campaign.FailureMessage, _matchLostMenu.Show);
                return;
            }
            // Waits until every listed enemy has spawned, no spawn is pending and none is alive.
            if (_nextEnemy < Difficulty.Enemies.Length || _pendingSpawns > 0 || AliveEnemyCount > 0)
                return;
            if (_cheddarmancer != null)
            {
                // The Cheddarmancer starts building lanterns once all other enemies are gone, and
                // the level waits for his defeat.
                if (!_cheddarmancer.IsFighting)
                    _cheddarmancer.BuildLanterns();
                if (!_cheddarmancer.IsDefeated)
                    return;
            }
            _levelWon = true;
            _players.ForEach(player => player.Ninja.Winner = true);
            // The wait is scaled by the level's factor. After the End message, every player's
            // progress is reported before LevelCompleted.
            _context.Timeline.AddEvent(() => ShowMessage(_parameters.Messages.End, () =>
            {
                foreach (var player in _players)
                    GetProgressTracker(player)?.OnCampaignLevelCompleted(Level, DifficultyLevel, _players.Count, _crashedPlayers.Contains(player));
                LevelCompleted?.Invoke(this, EventArgs.Empty);
            }), Campaign.DelayToEndLevel * _level.DelayToEndLevelFactor);
        }

        protected override void OnContenderKilled(Contender victim, Contender killer, ref NinjaStateSnapshot priorState, NinjaKilledEventArgs e)
        {
            if (victim.Team == (int)Team.Ninja)
            {
                // A player's death is only recorded; it earns nobody a score.
                _crashedPlayers.Add(victim);
                return;
            }
            _enemiesKilled++;
            ShowEnemyCountDown();
            // Only kills made by players score and count toward multipliers.
            if (killer != null && killer.Team == (int)Team.Ninja)
            {
                killer.Score++;
                CountKill(killer, ref priorState, e);
            }
        }

        private void ShowEnemyCountDown()
        {
            var popup = Campaign.Enemies.CountDownPopup;
            if (_enemyCountDownBackDrop != null)
            {
                // A pending disposal of the old popup is cancelled before it is replaced.
                _context.Timeline.CancelEvent(DisposeEnemyCounter);
                DisposeEnemyCounter();
            }
            _enemyCountDownBackDrop = AddHudRenderable(popup.Backdrop, popup.Position);
            _enemyCountDownCounter = (BitmapText)AddHudRenderable(popup.Counter.TextRenderable, popup.Position);
            // Shows how many listed enemies remain: the total minus kills.
            _enemyCountDownCounter.Text = (Difficulty.Enemies.Length - _enemiesKilled).ToString();
            _enemyCountDownScale = new KeyFrameTween(popup.Counter.ScaleKeyFrames);
            _enemyCountDownCounter.Scale = new Vector2(_enemyCountDownScale.Value);
            _context.Timeline.AddEvent(DisposeEnemyCounter, popup.Duration);
        }

        private void DisposeEnemyCounter()
        {
            _enemyCountDownBackDrop.Dispose();
            _enemyCountDownBackDrop = null;
            _enemyCountDownCounter.Dispose();
            _enemyCountDownCounter = null;
        }

        private void UpdateHud()
        {
            var inventory = _parameters.Hud.PlayerStats.Inventory;
            foreach (var hud in _playerHuds)
            {
                var contender = hud.Contender;
                hud.ScoreText.Text = contender.Score.ToString();
                hud.NoLivesIcon.Visible = contender.Lives == 0;
                var spares = hud.SpareNinjaIcons;
                // One life is the ninja in play, so Lives - 1 spare icons are shown. For example,
                // Lives 3 shows 2. Zero or negative lives show none.
                for (; spares.Count > Math.Max(contender.Lives - 1, 0); spares.RemoveAt(spares.Count - 1))
                    spares[spares.Count - 1].Dispose();
                // Each new icon is offset one step further along for each icon already shown.
                while (spares.Count < contender.Lives - 1)
                    spares.Add(AddHudRenderable(hud.LifeIcon, hud.Position + Campaign.SpareNinjaIconsStartPosition + Campaign.LifeIconPositionOffset
                        + spares.Count * Campaign.SpareNinjaIconsSuccessiveOffset));
                // Slot 0 is the on-demand powerup and slot 1 the auto-activate one. An icon is
                // replaced only when its slot's powerup changes.
                PowerupType?[] held = { contender.Ninja.OnDemandPowerupType, contender.Ninja.AutoActivatePowerupType };
                for (int i = 0; i < 2; i++)
                {
                    if (held[i] == hud.Powerups[i])
                        continue;
                    hud.Powerups[i] = held[i];
                    hud.PowerupIcons[i]?.Dispose();
                    hud.PowerupIcons[i] = held[i].HasValue ? AddHudRenderable(inventory.PowerupIcons[held[i].Value],
                        hud.Position + (i == 0 ? inventory.OnDemandPowerupPosition : inventory.AutoActivatePowerupPosition)) : null;
                }
            }
        }

        protected override void UnloadContent()
        {
            // Waits for any thread still loading before the content manager is disposed.
            _skinLoaders.ForEach(loader => loader.Dispose());
            base.UnloadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        #region Nested Types

        private sealed partial class SkinLoader : IDisposable
        {
            public static readonly SkinLoader PreLoaded = new SkinLoader();

            private readonly ContentManager _content;
            private readonly SpriteInstanceTemplate _skinTemplate;
            private readonly bool _preLoaded;
            private readonly Thread _loadThread;

            private SkinLoader()
            {
                _content = null;
                _skinTemplate = null;
                _preLoaded = true;
            }

            public SkinLoader(ContentManager content, SpriteInstanceTemplate skinTemplate)
            {
                _content = content;
                _skinTemplate = skinTemplate;
                _loadThread = new Thread(LoadImpl) { IsBackground = true };
                _loadThread.Start();
            }

            private void LoadImpl()
            {
                // Loader threads take turns on the content manager.
                lock (_content)
                {
                    _content.Load<Sprite>(_skinTemplate.SkinAssetName);
                }
            }

            public void Join()
            {
                if (!_preLoaded)
                {
                    if (_loadThread == null) { LoadImpl(); }
                    else { _loadThread.Join(); }
                }
            }

            public void Dispose()
            {
                // Blocks until the skin has finished loading.
                if (_loadThread != null) { _loadThread.Join(); }
            }
        }

        private sealed class PlayerHud
        {
            public Contender Contender;
            public Vector2 Position;
            public BitmapText ScoreText;
            public Renderable NoLivesIcon;
            public IRenderableTemplate LifeIcon;
            public readonly List<Renderable> SpareNinjaIcons = new List<Renderable>();
            /// <summary>
            /// Indexed like UpdateHud's held array: 0 on-demand, 1 auto-activate.
            /// </summary>
            public readonly Renderable[] PowerupIcons = new Renderable[2];
            public readonly PowerupType?[] Powerups = new PowerupType?[2];
        }
        #endregion
    }
}

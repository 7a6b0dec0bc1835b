using System;
using System.Collections.Generic;
using System.Globalization;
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
    // One campaign level: one or two ninjas (a second player may join with Start) against the level's waves of AI
    // enemies for the chosen difficulty, and on the Cheddarmancer's level the Cheddarmancer himself. Raises
    // LevelCompleted when the level is won (NCGame goes on to the next level, cutscene or trial screen) and
    // Exited when the players quit.
    internal sealed partial class CampaignMatch : Match
    {
        private const int ResumeItemId = 0;
        private const int RestartItemId = 1;
        private const int QuitItemId = 2;
        private const PlayerIndex EnemyPlayerIndex = PlayerIndex.Four;

        private readonly int _difficultyLevel;
        private readonly List<Contender> _players = new List<Contender>();
        private readonly List<Contender> _crashedPlayers = new List<Contender>();
        private readonly List<PlayerHud> _playerHuds = new List<PlayerHud>();
        private readonly List<PendingSpawn> _pendingSpawns = new List<PendingSpawn>();
        private readonly List<SkinLoader> _skinLoaders = new List<SkinLoader>();
        private PlayerIndex? _contender2;
        private Menu _matchLostMenu;
        private Renderable _secondPlayerJoinPrompt;
        private Renderable _enemyCountDownBackDrop;
        private BitmapText _enemyCountDownCounter;
        private KeyFrameTween _enemyCountDownScale;
        private float _enemyCountDownTimeLeft;
        private Cheddarmancer _cheddarmancer;
        private int _nextEnemy;
        private int _nextStartPoint;
        private int _enemiesKilled;
        private bool _levelWon;
        private bool _levelLost;
        private bool _matchLostMenuEnabled;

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
            get
            {
                LevelTemplate.CampaignParameters.DifficultyLevelParameters[] levels = _level.Campaign.DifficultyLevels;
                return levels[Math.Min(_difficultyLevel, levels.Length - 1)];
            }
        }

        protected override bool CanPause
        {
            get { return !_levelWon && !_levelLost; }
        }

        protected override void OnBegin()
        {
            _context.CampaignDifficultyLevel = _difficultyLevel;
            _pauseMenu = CreateMenu(Campaign.PauseMenu);
            _pauseMenu.SelectionCancelled += pauseMenu_SelectionCancelled;
            _matchLostMenu = CreateMenu(Campaign.MatchLostMenu);
            _players.Clear();
            _crashedPlayers.Clear();
            _pendingSpawns.Clear();
            _playerHuds.Clear();
            _enemyCountDownBackDrop = null;
            _enemyCountDownCounter = null;
            _nextEnemy = 0;
            _nextStartPoint = 0;
            _enemiesKilled = 0;
            _levelWon = false;
            _levelLost = false;
            _matchLostMenuEnabled = false;

            AddPlayer(_initiatingPlayer, _level.Campaign.Player1StartPointIndex);
            if (_contender2.HasValue)
                AddPlayer(_contender2.Value, _level.Campaign.Player2StartPointIndex);
            _secondPlayerJoinPrompt = _scene.Add(Campaign.SecondPlayerJoinPrompt, SceneDepth.HUD);
            _secondPlayerJoinPrompt.Visible = !_contender2.HasValue;

            _cheddarmancer = null;
            foreach (Cheddarmancer cheddarmancer in _context.GameEntities.GetEntities<Cheddarmancer>())
                _cheddarmancer = cheddarmancer;

            _context.Timeline.AddEvent(ShowGetReadyMessage, _parameters.Messages.GetReadyDelay);
            StartSkinLoaders();
        }

        private Menu CreateMenu(MenuTemplate template)
        {
            Menu menu = new Menu(_content, _scene, _audio, template);
            menu.SelectionMade += menu_SelectionMade;
            return menu;
        }

        private void menu_SelectionMade(Menu sender, EventArgs e)
        {
            switch (sender.SelectedId)
            {
                case ResumeItemId:
                    Resume();
                    break;
                case RestartItemId:
                    Restart();
                    break;
                case QuitItemId:
                    Quit();
                    break;
            }
        }

        private void AddPlayer(PlayerIndex playerIndex, int startPointIndex)
        {
            int characterIndex = Campaign.PlayableCharacterIndices[_players.Count];
            Contender contender = AddContender(playerIndex, characterIndex, (int)Team.Ninja,
                _parameters.StartingLifeCount[(int)GameType.Campaign], Campaign.PlayerLanternCount);
            contender.Player = new LocalPlayer(_context, playerIndex);
            Ninja ninja = SpawnNinja(contender, _level.SpawnPoints[startPointIndex]);
            ninja.ShowPrompts = true;
            _players.Add(contender);
            CreatePlayerHud(contender, _players.Count - 1);
        }

        private void ShowGetReadyMessage()
        {
            ShowMessage(_parameters.Messages.GetReady, ShowStartMessage);
        }

        private void ShowStartMessage()
        {
            _playersEnabled = true;
            ShowMessage(_parameters.Messages.Start, null);
            ShowEnemyCountDown();
        }

        public override void Update(GameTime gameTime)
        {
            JoinSkinLoaders();
            base.Update(gameTime);
        }

        protected override void OnMatchUpdate(float elapsedSeconds)
        {
            if (_levelLost)
            {
                if (_matchLostMenuEnabled)
                    _matchLostMenu.Update(GamePadInputSource.FromPlayerIndex(_initiatingPlayer), elapsedSeconds);
            }
            else if (_playersEnabled && !_levelWon)
            {
                CheckForSecondPlayer();
                UpdateEnemySpawns(elapsedSeconds);
                CheckForLevelEnd();
            }
            UpdateEnemyCountDown(elapsedSeconds);
            UpdateHud();
        }

        // Any pad other than the first player's joins the campaign with Start, while there is room.
        private void CheckForSecondPlayer()
        {
            if (_contender2.HasValue)
                return;
            foreach (GamePadInputSource input in GamePadInputSource.All)
            {
                if (input.PlayerIndex != _initiatingPlayer && input.IsButtonPressed(Buttons.Start))
                {
                    _contender2 = input.PlayerIndex;
                    _secondPlayerJoinPrompt.Visible = false;
                    AddPlayer(input.PlayerIndex, _level.Campaign.Player2StartPointIndex);
                    return;
                }
            }
        }

        private int AliveEnemyCount
        {
            get
            {
                int count = 0;
                foreach (Contender contender in _contenders)
                    if (contender.Team == (int)Team.Undead && !contender.Ninja.IsDead)
                        count++;
                return count;
            }
        }

        // Keeps up to MaxSimultaneousEnemies enemies in play: each shows the spawn effect at the next enemy start point
        // (at a random spawn altitude) and appears there SpawnDelay later, its AI enabled after DelayBeforeEnabled.
        private void UpdateEnemySpawns(float elapsedSeconds)
        {
            LevelTemplate.CampaignParameters.DifficultyLevelParameters difficulty = Difficulty;
            MatchParameters.CampaignParameters.EnemiesParameters enemies = Campaign.Enemies;
            while (_nextEnemy < difficulty.Enemies.Length && AliveEnemyCount + _pendingSpawns.Count < difficulty.MaxSimultaneousEnemies)
            {
                LevelTemplate.CampaignParameters campaign = _level.Campaign;
                int startPoint = campaign.EnemyStartPointIndices[_nextStartPoint++ % campaign.EnemyStartPointIndices.Length];
                Vector2 position = new Vector2(_level.SpawnPoints[startPoint].X,
                    MathHelper.Lerp(campaign.MinEnemySpawnAltitude, campaign.MaxEnemySpawnAltitude, (float)_random.NextDouble()));
                _context.GameEntities.Add(new StationaryEffect(_context, enemies.SpawnEffect, SceneDepth.Effects,
                    position + Campaign.SpawnRenderableOffset / GameConstants.PixelsPerMeter));
                _pendingSpawns.Add(new PendingSpawn { Position = position, Profile = difficulty.Enemies[_nextEnemy++], TimeLeft = enemies.SpawnDelay });
            }

            for (int i = _pendingSpawns.Count - 1; i >= 0; i--)
            {
                PendingSpawn spawn = _pendingSpawns[i];
                spawn.TimeLeft -= elapsedSeconds;
                _pendingSpawns[i] = spawn;
                if (spawn.TimeLeft <= 0f)
                {
                    _pendingSpawns.RemoveAt(i);
                    SpawnEnemy(difficulty.EnemyProfiles[spawn.Profile], spawn.Position);
                }
            }
        }

        private void SpawnEnemy(LevelTemplate.CampaignParameters.DifficultyLevelParameters.EnemyProfile profile, Vector2 position)
        {
            Contender contender = AddContender(EnemyPlayerIndex, profile.CharacterIndex, (int)Team.Undead, 1, profile.LanternCount);
            Ninja ninja = SpawnNinja(contender, position);
            AIPlayer player = new AIPlayer(_context, ninja, profile.Aptitude);
            player.Enabled = false;
            contender.Player = player;
            if (profile.AutoActivatePowerup.HasValue)
                ninja.CollectPowerup(profile.AutoActivatePowerup.Value);
            _context.Timeline.AddEvent(() =>
            {
                if (ninja.IsDead)
                    return;
                player.Enabled = true;
                if (profile.TenguSpirit)
                    _context.GameEntities.Add(new TenguSpirit(_context, ninja, ninja.Position + Campaign.Enemies.TenguSpawnOffset));
            }, Campaign.Enemies.DelayBeforeEnabled);
        }

        // The level is won when every enemy of the wave list is beaten (and, on his level, the Cheddarmancer, who takes
        // to the air once his army is gone); it is lost when no player has a ninja or a life left.
        private void CheckForLevelEnd()
        {
            bool playersLeft = false;
            foreach (Contender player in _players)
                if (player.Lives != 0 || !player.Ninja.IsDead)
                    playersLeft = true;
            if (!playersLeft)
            {
                _levelLost = true;
                _secondPlayerJoinPrompt.Visible = false;
                ShowMessage(Campaign.FailureMessage, ShowMatchLostMenu);
                return;
            }

            if (_nextEnemy < Difficulty.Enemies.Length || _pendingSpawns.Count > 0 || AliveEnemyCount > 0)
                return;
            if (_cheddarmancer != null)
            {
                if (!_cheddarmancer.IsFighting)
                    _cheddarmancer.BuildLanterns();
                if (!_cheddarmancer.IsDefeated)
                    return;
            }

            _levelWon = true;
            _secondPlayerJoinPrompt.Visible = false;
            foreach (Contender player in _players)
                player.Ninja.Winner = true;
            _context.Timeline.AddEvent(() => ShowMessage(_parameters.Messages.End, OnLevelCompleted),
                Campaign.DelayToEndLevel * _level.DelayToEndLevelFactor);
        }

        private void OnLevelCompleted()
        {
            foreach (Contender player in _players)
            {
                GameProgressTracker tracker = GetProgressTracker(player);
                if (tracker != null)
                    tracker.OnCampaignLevelCompleted(Level, DifficultyLevel, _players.Count, _crashedPlayers.Contains(player));
            }
            if (LevelCompleted != null)
                LevelCompleted(this, EventArgs.Empty);
        }

        private void ShowMatchLostMenu()
        {
            _matchLostMenu.Show();
            _matchLostMenuEnabled = true;
        }

        protected override void OnContenderKilled(Contender victim, Contender killer, ref NinjaStateSnapshot priorState, NinjaKilledEventArgs e)
        {
            if (victim.Team == (int)Team.Ninja)
            {
                if (!_crashedPlayers.Contains(victim))
                    _crashedPlayers.Add(victim);
                return;
            }
            _enemiesKilled++;
            ShowEnemyCountDown();
            if (killer != null && killer.Team == (int)Team.Ninja)
            {
                killer.Score++;
                CountKill(killer, ref priorState, e);
            }
        }

        // Pops up the number of enemies left, its counter scaled by the key frames, for the popup's duration.
        private void ShowEnemyCountDown()
        {
            MatchParameters.CampaignParameters.EnemyCountDownPopupParameters popup = Campaign.Enemies.CountDownPopup;
            if (_enemyCountDownBackDrop != null)
                DisposeEnemyCounter();
            _enemyCountDownBackDrop = _scene.Add(popup.Backdrop, SceneDepth.HUD);
            _enemyCountDownBackDrop.Position = popup.Position;
            _enemyCountDownCounter = _scene.Add(popup.Counter.TextRenderable, SceneDepth.HUD);
            _enemyCountDownCounter.Position = popup.Position;
            _enemyCountDownCounter.Text = (Difficulty.Enemies.Length - _enemiesKilled).ToString(CultureInfo.InvariantCulture);
            _enemyCountDownScale = new KeyFrameTween(popup.Counter.ScaleKeyFrames);
            _enemyCountDownCounter.Scale = new Vector2(_enemyCountDownScale.Value);
            _enemyCountDownTimeLeft = popup.Duration;
        }

        private void UpdateEnemyCountDown(float elapsedSeconds)
        {
            if (_enemyCountDownBackDrop == null)
                return;
            _enemyCountDownScale.Update(elapsedSeconds);
            _enemyCountDownCounter.Scale = new Vector2(_enemyCountDownScale.Value);
            _enemyCountDownTimeLeft -= elapsedSeconds;
            if (_enemyCountDownTimeLeft <= 0f)
                DisposeEnemyCounter();
        }

        private void DisposeEnemyCounter()
        {
            _enemyCountDownBackDrop.Dispose();
            _enemyCountDownBackDrop = null;
            _enemyCountDownCounter.Dispose();
            _enemyCountDownCounter = null;
        }

        // Each player's corner: character icon, kills, one icon per spare ninja (lives beyond the current one) and the
        // powerups held, at the two-player HUD positions.
        private void CreatePlayerHud(Contender contender, int index)
        {
            MatchParameters.PlayerStatsParameters stats = _parameters.Hud.PlayerStats;
            Vector2 position = stats.Positions[GameConstants.MaxCampaignPlayers - 1][index];
            PlayerHud hud = new PlayerHud { Contender = contender, Position = position, ShownScore = int.MinValue };
            AddHudRenderable(_ninjaParameters.Characters[contender.CharacterIndex].Icon, position + stats.CharacterIcon.Offset);
            hud.NoLivesIcon = AddHudRenderable(stats.CharacterIcon.NoLivesRemainingIcon, position + stats.CharacterIcon.Offset);
            hud.ScoreText = (BitmapText)AddHudRenderable(stats.ScoreText, position);
            AddHudRenderable(_parameters.Hud.GamePadIcons[(int)contender.PlayerIndex], position);
            _playerHuds.Add(hud);
        }

        private Renderable AddHudRenderable(IRenderableTemplate template, Vector2 position)
        {
            Renderable renderable = _scene.Add(template, SceneDepth.HUD);
            renderable.Position = position;
            return renderable;
        }

        // The life icon is the character's icon, cut to LifeIconRenderableRegion when one is given.
        private IRenderableTemplate GetLifeIconTemplate(int characterIndex)
        {
            IRenderableTemplate icon = _ninjaParameters.Characters[characterIndex].Icon;
            StaticImageTemplate image = icon as StaticImageTemplate;
            if (image == null || !Campaign.LifeIconRenderableRegion.HasValue)
                return icon;
            return new StaticImageTemplate
            {
                ImageAssetName = image.ImageAssetName,
                Region = Campaign.LifeIconRenderableRegion,
                Origin = image.Origin,
                Scale = image.Scale,
                Color = image.Color,
                RelativeDepth = image.RelativeDepth
            };
        }

        private void UpdateHud()
        {
            MatchParameters.PlayerStatsInventoryParameters inventory = _parameters.Hud.PlayerStats.Inventory;
            foreach (PlayerHud hud in _playerHuds)
            {
                Contender contender = hud.Contender;
                if (contender.Score != hud.ShownScore)
                {
                    hud.ShownScore = contender.Score;
                    hud.ScoreText.Text = contender.Score.ToString(CultureInfo.InvariantCulture);
                }
                hud.NoLivesIcon.Visible = contender.Lives == 0;

                int spares = Math.Max(contender.Lives - 1, 0);
                while (hud.SpareNinjaIcons.Count > spares)
                {
                    hud.SpareNinjaIcons[hud.SpareNinjaIcons.Count - 1].Dispose();
                    hud.SpareNinjaIcons.RemoveAt(hud.SpareNinjaIcons.Count - 1);
                }
                while (hud.SpareNinjaIcons.Count < spares)
                {
                    Vector2 position = hud.Position + Campaign.SpareNinjaIconsStartPosition + Campaign.LifeIconPositionOffset
                        + hud.SpareNinjaIcons.Count * Campaign.SpareNinjaIconsSuccessiveOffset;
                    hud.SpareNinjaIcons.Add(AddHudRenderable(GetLifeIconTemplate(contender.CharacterIndex), position));
                }

                PowerupType? onDemand = contender.Ninja.OnDemandPowerupType;
                if (onDemand != hud.OnDemandPowerup)
                {
                    hud.OnDemandPowerup = onDemand;
                    if (hud.OnDemandIcon != null)
                        hud.OnDemandIcon.Dispose();
                    hud.OnDemandIcon = onDemand.HasValue
                        ? AddHudRenderable(inventory.PowerupIcons[onDemand.Value], hud.Position + inventory.OnDemandPowerupPosition)
                        : null;
                }
                PowerupType? autoActivate = contender.Ninja.AutoActivatePowerupType;
                if (autoActivate != hud.AutoActivatePowerup)
                {
                    hud.AutoActivatePowerup = autoActivate;
                    if (hud.AutoActivateIcon != null)
                        hud.AutoActivateIcon.Dispose();
                    hud.AutoActivateIcon = autoActivate.HasValue
                        ? AddHudRenderable(inventory.PowerupIcons[autoActivate.Value], hud.Position + inventory.AutoActivatePowerupPosition)
                        : null;
                }
            }
        }

        // Loads the skins of the level's enemy characters in the background (while the loading screen shows); the
        // players' characters are loaded already.
        private void StartSkinLoaders()
        {
            List<int> characters = new List<int>();
            foreach (LevelTemplate.CampaignParameters.DifficultyLevelParameters.EnemyProfile profile in Difficulty.EnemyProfiles)
                if (!characters.Contains(profile.CharacterIndex))
                    characters.Add(profile.CharacterIndex);
            foreach (int characterIndex in characters)
            {
                bool player = false;
                foreach (Contender contender in _players)
                    player |= contender.CharacterIndex == characterIndex;
                _skinLoaders.Add(player ? SkinLoader.PreLoaded : new SkinLoader(_content, _ninjaParameters.Characters[characterIndex].PlayerSprite));
            }
        }

        private void JoinSkinLoaders()
        {
            foreach (SkinLoader loader in _skinLoaders)
            {
                loader.Join();
                loader.Dispose();
            }
            _skinLoaders.Clear();
        }

        protected override void UnloadContent()
        {
            JoinSkinLoaders();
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
                _loadThread = new Thread(LoadImpl);
                _loadThread.IsBackground = true;
                _loadThread.Name = "SkinLoader";
                _loadThread.Start();
            }

            private void LoadImpl()
            {
                _content.Load<Sprite>(_skinTemplate.SkinAssetName);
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
                if (_loadThread != null) { _loadThread.Join(); }
            }
        }

        private sealed class PlayerHud
        {
            public Contender Contender;
            public Vector2 Position;
            public BitmapText ScoreText;
            public Renderable NoLivesIcon;
            public readonly List<Renderable> SpareNinjaIcons = new List<Renderable>();
            public Renderable OnDemandIcon;
            public Renderable AutoActivateIcon;
            public PowerupType? OnDemandPowerup;
            public PowerupType? AutoActivatePowerup;
            public int ShownScore;
        }

        private struct PendingSpawn
        {
            public Vector2 Position;
            public int Profile;
            public float TimeLeft;
        }
        #endregion
    }
}

/*
 * Runs the screen flow. Each Show method builds one screen component, wires its events to the next
 * Show method and passes it to SetScreen, which only records it; the next Update swaps it in and
 * disposes the old one. Settings chosen in the menus are kept in fields and passed to matches.
 * Campaign levels chain through LevelCompleted to the next level, with cutscenes and trial screens
 * in between. Launch parameters can size the back buffer and jump straight to a screen through
 * GoToTarget.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Circus;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Game.Components;
using NinjaCrash.Templates.Parameters;
using Launch = NinjaCrash.Game.LaunchParameters;

namespace NinjaCrash.Game
{
    public sealed partial class NCGame : Microsoft.Xna.Framework.Game
    {
        private Audio _audio;
        private GridOverlay _gridOverlay;
        /// <summary>
        /// _nextScreen takes over at the start of the next Update, so a screen that calls SetScreen
        /// from its own event is not removed while still running.
        /// </summary>
        private DrawableGameComponent _screen, _nextScreen;
        /// <summary>
        /// The launch shortcut, run once when no screen exists yet.
        /// </summary>
        private Action _goTo;
        private PlayerIndex _initiatingPlayer;
        private GameType _gameType;
        private LevelId _goToLevel;
        private int _targetScore, _aiPlayers, _difficultyLevel;
        private float _aiAptitude;
        private bool _friendlyFire, _menusMusicPlaying;
        /// <summary>
        /// Kept after selection finishes so the level select handler can read each pad's choices.
        /// </summary>
        private CharacterSelect _characterSelect;

        public NCGame()
        {
            var graphics = new GraphicsDeviceManager(this);
            // Width follows 16:9. For example, 720 gives 1280.
            int height = Launch.ScreenHeight > 0 ? Launch.ScreenHeight : 720;
            graphics.PreferredBackBufferHeight = height;
            graphics.PreferredBackBufferWidth = height * 16 / 9;
            graphics.IsFullScreen = Launch.FullScreen;
            // Uses the adapter chosen in launch parameters.
            graphics.PreparingDeviceSettings += (sender, e) => e.GraphicsDeviceInformation.Adapter = GraphicsAdapter.Adapters[Launch.GraphicsAdapter];
            if (Launch.GoTo != null) { _goTo = GoToTarget(Launch.GoTo); }
            _gameType = Parse("gametype", Launch.GameType, GameType.CrashMatch);
            _goToLevel = Parse("level", Launch.Level, LevelId.BrightLake);
            // Target score defaults to 10 when not given.
            _targetScore = Launch.TargetScore > 0 ? Launch.TargetScore : 10;
            _aiPlayers = Launch.AIPlayers;
            _aiAptitude = Launch.AIAptitude;
            _friendlyFire = Launch.FriendlyFire;
        }

        protected override void Initialize()
        {
            // Added first, so input is refreshed before the screens update.
            Components.Add(new InputSourceUpdater(this));
            Components.Add(new GamerServicesComponent(this));
            Content = new ArchiveContentManager(Services, "Content");
            Services.AddService(typeof(ContentManager), Content);
            Services.AddService(typeof(Audio), _audio = new Audio(Content));
            // Options are either wiped or loaded from storage.
            if (Launch.ClearOptions) { GameOptions.Clear(); }
            else { GameOptions.Load(); }
            _audio.MusicLevel = Launch.MusicLevel >= 0 ? Launch.MusicLevel : GameOptions.MusicLevel;
            _audio.EffectsLevel = GameOptions.EffectsLevel;
            Guide.SimulateTrialMode = Launch.SimulateTrial;
            // Progress tracking is set up before the notifications component subscribes to its
            // events.
            GameProgressTracker.Initialize(Content, Launch.ClearProgress);
            var notifications = new Notifications(this);
            Services.AddService(typeof(Notifications), notifications);
            Components.Add(notifications);
            base.Initialize();
            if (Launch.DrawGrid) { (_gridOverlay = new GridOverlay(this)).Initialize(); }
        }

        protected override void Update(GameTime gameTime)
        {
            // With no screen yet, starts at the launch target, the title screen or the logo.
            if (_screen == null && _nextScreen == null)
            {
                if (_goTo != null)
                {
                    EnsureUserIsSignedIn();
                    _goTo();
                }
                else if (Launch.SkipLogos) { ShowTitleScreen(); }
                else { ShowLogo(); }
            }
            // Swaps in the recorded screen before the components update.
            if (_nextScreen != null)
            {
                Components.Remove(_screen);
                _screen?.Dispose();
                _screen = _nextScreen;
                _nextScreen = null;
                // LoadingScreen has already added the match to the components, so it is not added
                // twice.
                if (!Components.Contains(_screen)) { Components.Add(_screen); }
            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
            _gridOverlay?.Draw(gameTime);
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            GameProgressTracker.SaveAll();
            base.OnExiting(sender, args);
        }

        private void SetScreen(DrawableGameComponent screen, bool menusMusic)
        {
            // The screen takes over on the next Update.
            _nextScreen = screen;
            // Menu music keeps playing across menu screens and stops when a non-menu screen takes
            // over.
            if (menusMusic && !_menusMusicPlaying) { _audio.PlayMusic(Launch.MenusMusic ?? "music\\menus"); }
            else if (!menusMusic && _menusMusicPlaying) { _audio.StopMusic(); }
            _menusMusicPlaying = menusMusic;
        }

        /// <summary>
        /// Shows the sign-in guide with one pane or four, unless the guide is already open.
        /// </summary>
        private void ShowSignIn(bool singlePane) { if (!Guide.IsVisible) { Guide.ShowSignIn(singlePane ? 1 : 4, false); } }

        private void EnsureUserIsSignedIn() { ShowSignIn(true); }

        private void ShowLogo()
        {
            var logo = new Logo(this, "parameters\\logo");
            logo.Finished += delegate { ShowTitleScreen(); };
            SetScreen(logo, false);
        }

        private void ShowTitleScreen()
        {
            var titleScreen = new TitleScreen(this);
            titleScreen.StartPressed += (sender, e) =>
            {
                _initiatingPlayer = sender.PlayerIndex;
                // A pad pressing Start without a signed-in gamer is asked to sign in first.
                if (Gamer.SignedInGamers[_initiatingPlayer] == null) { EnsureUserIsSignedIn(); }
                ShowMenus(Menus.Page.MainMenu);
            };
            SetScreen(titleScreen, true);
        }

        private void ShowMenus(Menus.Page page)
        {
            var menus = new Menus(this, _initiatingPlayer, page, _gameType);
            menus.CampaignSelected += (sender, e) =>
            {
                _gameType = GameType.Campaign;
                _difficultyLevel = sender.DifficultyLevel;
                ShowLevelSelect(LevelSelectMode.Campaign);
            };
            menus.MultiplayerSelected += (sender, e) =>
            {
                _gameType = sender.GameType;
                _targetScore = sender.TargetScore;
                _aiPlayers = sender.AIPlayers;
                _aiAptitude = sender.AIAptitude;
                _friendlyFire = sender.FriendlyFire;
                ShowCharacterSelect();
            };
            menus.NinjaSkillsSelected += delegate { ShowNinjaSkills(); };
            menus.HowToPlaySelected += delegate { ShowHowToPlay(); };
            menus.OptionsChanged += (sender, e) =>
            {
                GameOptions.MusicLevel = _audio.MusicLevel = e.MusicLevel;
                GameOptions.EffectsLevel = _audio.EffectsLevel = e.EffectsLevel;
                GameOptions.Save();
            };
            SetScreen(menus, true);
        }

        private void ShowMainMenu() { ShowMenus(Menus.Page.MainMenu); }

        private void ShowNinjaSkills()
        {
            var ninjaSkills = new NinjaSkillsScreen(this, _initiatingPlayer);
            ninjaSkills.Closed += delegate { GameProgressTracker.SaveAll(); ShowMainMenu(); };
            SetScreen(ninjaSkills, true);
        }

        private void ShowHowToPlay()
        {
            var howToPlay = new HowToPlayScreen(this, _initiatingPlayer);
            howToPlay.Closed += delegate { ShowMainMenu(); };
            SetScreen(howToPlay, true);
        }

        private void ShowCharacterSelect()
        {
            var characterSelect = new CharacterSelect(this, _initiatingPlayer, _gameType, _aiPlayers);
            characterSelect.Finished += delegate
            {
                _characterSelect = characterSelect;
                ShowLevelSelect(LevelSelectMode.Multiplayer);
            };
            // Backing out returns to that game type's setup screen.
            characterSelect.Cancelled += delegate { ShowMenus(Menus.Page.MultiplayerSetup); };
            SetScreen(characterSelect, true);
        }

        private void ShowLevelSelect(LevelSelectMode mode)
        {
            var levelSelect = new LevelSelect(this, _initiatingPlayer, mode);
            levelSelect.LevelSelected += delegate
            {
                LevelId level = levelSelect.SelectedLevel;
                // Multiplayer adds every pad that is playing, AI included, then loads. The
                // campaign plays the intro cutscene before its first level.
                if (mode == LevelSelectMode.Multiplayer)
                {
                    var match = CreateMultiplayerMatch(level);
                    // Loops over pads One to Four.
                    for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
                    {
                        if (_characterSelect.IsPlaying(p))
                        {
                            int characterIndex = _characterSelect.GetCharacterIndex(p);
                            AddPlayer(match, p, characterIndex, _characterSelect.GetTeam(p), _characterSelect.GetPlayerType(p));
                        }
                    }
                    ShowLoadingScreen(match);
                }
                else if (level == Campaign.Levels[0]) { ShowCutscene(new CampaignIntro(this, _initiatingPlayer), () => StartCampaignLevel(level, null)); }
                else { StartCampaignLevel(level, null); }
            };
            levelSelect.Cancelled += delegate
            {
                if (mode == LevelSelectMode.Multiplayer) { ShowCharacterSelect(); }
                else { ShowMenus(Menus.Page.CampaignSetup); }
            };
            SetScreen(levelSelect, true);
        }

        private MultiplayerMatch CreateMultiplayerMatch(LevelId level)
        {
            string templateAssetName = GetLevelParameters(LevelSelectMode.Multiplayer, level).TemplateAssetName;
            return new MultiplayerMatch(this, _initiatingPlayer, templateAssetName, _gameType, _targetScore, _friendlyFire, _aiAptitude);
        }

        private void AddPlayer(MultiplayerMatch match, PlayerIndex playerIndex, int characterIndex, Team team, PlayerType playerType)
        {
            if (_gameType.IsTeamGameType()) { match.AddPlayer(playerIndex, characterIndex, team, playerType); }
            else { match.AddPlayer(playerIndex, characterIndex, playerType); }
        }

        private void ShowLoadingScreen(Match match)
        {
            match.Exited += delegate { GameProgressTracker.SaveAll(); ShowMainMenu(); };
            var loadingScreen = new LoadingScreen(this, _initiatingPlayer, match);
            loadingScreen.Continued += delegate
            {
                // Enabled and shown only when the player continues from the loading screen.
                match.Enabled = match.Visible = true;
                SetScreen(match, false);
            };
            SetScreen(loadingScreen, false);
        }

        private void ShowCutscene(Cutscene cutscene, Action next)
        {
            cutscene.Finished += delegate { next(); };
            SetScreen(cutscene, false);
        }

        private void ShowTrialScreen(TrialScreenMode mode, Action next)
        {
            var trialScreen = new TrialScreen(this, _initiatingPlayer, mode);
            trialScreen.Closed += delegate { next(); };
            SetScreen(trialScreen, true);
        }

        private MatchParameters.CampaignParameters Campaign => Content.Load<MatchParameters>("gameparameters#" + Match.ParametersAssetName).Campaign;

        private LevelSelectParameters.LevelParameters GetLevelParameters(LevelSelectMode mode, LevelId level)
        {
            var parameters = Content.Load<LevelSelectParameters>(LevelSelect.ParametersAssetName);
            return (mode == LevelSelectMode.Multiplayer ? parameters.MultiplayerLevels : parameters.CampaignLevels).Parameters[level];
        }

        private void StartCampaignLevel(LevelId level, PlayerIndex? contender2)
        {
            var match = new CampaignMatch(this, _initiatingPlayer, contender2, GetLevelParameters(LevelSelectMode.Campaign, level).TemplateAssetName, _difficultyLevel);
            match.LevelCompleted += delegate
            {
                GameProgressTracker.SaveAll();
                var campaign = Campaign;
                // For example, with 6 levels, finishing the one at index 5 gives next 6, which
                // plays the ending.
                int next = Array.IndexOf(campaign.Levels, level) + 1;
                // After the last level come the ending cutscene and then the main menu.
                if (next == campaign.Levels.Length)
                {
                    ShowCutscene(new CampaignEnding(this, _initiatingPlayer), ShowMainMenu);
                    return;
                }
                // A second player who joined carries over to the next level.
                Action playLevel = () => StartCampaignLevel(campaign.Levels[next], match.Contender2PlayerIndex);
                Action play = playLevel;
                // The mid-point cutscene plays before the level at that index.
                if (next == campaign.MidPointCutscene.IndexOfLevelBeforePlay)
                {
                    play = () => ShowCutscene(new CampaignMidPoint(this, _initiatingPlayer), playLevel);
                }
                // In trial mode a trial screen comes first, leading to the next level if it is in
                // the trial or back to the main menu if not.
                if (!Guide.IsTrialMode) { play(); }
                else if (GetLevelParameters(LevelSelectMode.Campaign, campaign.Levels[next]).AvailableInTrial)
                {
                    ShowTrialScreen(TrialScreenMode.NextLevel, play);
                }
                else { ShowTrialScreen(TrialScreenMode.ContinueTrial, ShowMainMenu); }
            };
            ShowLoadingScreen(match);
        }

        private Action GoToTarget(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "titlescreen": return ShowTitleScreen;
                case "mainmenu": return ShowMainMenu;
                case "options": return () => ShowMenus(Menus.Page.Options);
                case "campaignsetup": return () => ShowMenus(Menus.Page.CampaignSetup);
                // Goes to the campaign setup when the launch game type is Campaign.
                case "multiplayersetup": return () => ShowMenus(_gameType == GameType.Campaign ? Menus.Page.CampaignSetup : Menus.Page.MultiplayerSetup);
                case "howtoplay": return ShowHowToPlay;
                case "ninjaskills": return ShowNinjaSkills;
                case "characterselect": return ShowCharacterSelect;
                case "levelselect": return () => ShowLevelSelect(LevelSelectMode.Campaign);
                case "match": return delegate
                {
                    // At least one local player.
                    int players = Math.Max(1, Launch.Players);
                    LevelSelectMode mode = _gameType == GameType.Campaign ? LevelSelectMode.Campaign : LevelSelectMode.Multiplayer;
                    // A level outside the trial goes to the trial screen instead.
                    if (Guide.IsTrialMode && !GetLevelParameters(mode, _goToLevel).AvailableInTrial)
                    {
                        ShowTrialScreen(TrialScreenMode.ContinueTrial, ShowMainMenu);
                        return;
                    }
                    if (_gameType == GameType.Campaign)
                    {
                        StartCampaignLevel(_goToLevel, players > 1 ? (PlayerIndex?)PlayerIndex.Two : null);
                        return;
                    }
                    var match = CreateMultiplayerMatch(_goToLevel);
                    // Local players first, then AI, with characters by pad index and teams
                    // alternating. For example, 2 players and 1 AI give pads 0 to 2 with pad 2 as
                    // AI, capped at the pad count.
                    for (int i = 0; i < Math.Min(GameConstants.PlayerCount, players + _aiPlayers); i++)
                    {
                        AddPlayer(match, (PlayerIndex)i, i, (Team)(i % 2), i < players ? PlayerType.Local : PlayerType.AI);
                    }
                    ShowLoadingScreen(match);
                };
            }
            throw BadArgument("goto", name);
        }

        private static T Parse<T>(string argumentName, string value, T defaultValue) where T : struct
        {
            T result = defaultValue;
            // A null value keeps the default. Unparseable names and numbers outside the enum both
            // throw.
            if (value != null && (!Enum.TryParse<T>(value, true, out result) || !Enum.IsDefined(typeof(T), result)))
            {
                throw BadArgument(argumentName, value);
            }
            return result;
        }

        private static CommandLineArgumentsException BadArgument(string argumentName, string value)
        {
            return new CommandLineArgumentsException(string.Format("Argument \"{0}\" has an unknown value \"{1}\".", argumentName, value));
        }
    }
}

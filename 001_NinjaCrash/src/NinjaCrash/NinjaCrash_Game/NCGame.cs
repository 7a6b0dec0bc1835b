using System;
using System.Collections.Generic;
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
    // Holds the shared services and leads the player from one screen to the next: logo, title screen, sign-in,
    // menus, multiplayer setup (character and level select, loading screen, match) and the campaign's levels and cutscenes.
    public sealed partial class NCGame : Microsoft.Xna.Framework.Game
    {
        private const int VirtualWidth = 1280;
        private const int VirtualHeight = 720;
        private const int MaxPlayers = 4;
        private const string LogoParametersAssetName = "parameters\\logo";
        private const string MenusMusicAssetName = "music\\menus";
        private const int DefaultTargetScore = 10;

        private readonly GraphicsDeviceManager _graphics;
        private Audio _audio;
        private GridOverlay _gridOverlay;
        private DrawableGameComponent _screen;
        private DrawableGameComponent _nextScreen;
        private bool _screenChangePending;
        private bool _nextScreenHasMenusMusic;
        private bool _menusMusicPlaying;
        private bool _started;
        private PlayerIndex _initiatingPlayer;
        private GameType _gameType;
        private int _targetScore;
        private int _aiPlayers;
        private float _aiAptitude;
        private bool _friendlyFire;
        private int _difficultyLevel;
        private CharacterSelect _characterSelect;
        private LevelId _goToLevel;

        public NCGame()
        {
            _graphics = new GraphicsDeviceManager(this);
            int height = Launch.ScreenHeight > 0 ? Launch.ScreenHeight : VirtualHeight;
            _graphics.PreferredBackBufferHeight = height;
            _graphics.PreferredBackBufferWidth = height * VirtualWidth / VirtualHeight;
            _graphics.IsFullScreen = Launch.FullScreen;
            _graphics.PreparingDeviceSettings += graphics_PreparingDeviceSettings;
            ParseLaunchParameters();
        }

        private void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            e.GraphicsDeviceInformation.Adapter = GraphicsAdapter.Adapters[Launch.GraphicsAdapter];
        }

        protected override void Initialize()
        {
            Components.Add(new InputSourceUpdater(this));
            Components.Add(new GamerServicesComponent(this));
            Content = new ArchiveContentManager(Services, "Content");
            Services.AddService(typeof(ContentManager), Content);
            _audio = new Audio(Content);
            Services.AddService(typeof(Audio), _audio);

            if (Launch.ClearOptions) { GameOptions.Clear(); }
            else { GameOptions.Load(); }
            _audio.MusicLevel = Launch.MusicLevel >= 0 ? Launch.MusicLevel : GameOptions.MusicLevel;
            _audio.EffectsLevel = GameOptions.EffectsLevel;
            Guide.SimulateTrialMode = Launch.SimulateTrial;
            GameProgressTracker.Initialize(Content, Launch.ClearProgress);

            Notifications notifications = new Notifications(this);
            Services.AddService(typeof(Notifications), notifications);
            Components.Add(notifications);
            base.Initialize();
            if (Launch.DrawGrid)
            {
                _gridOverlay = new GridOverlay(this);
                _gridOverlay.Initialize();
            }
        }

        // The first screen is chosen at the first update, when the pads are connected (for the sign-in of -goto).
        protected override void Update(GameTime gameTime)
        {
            if (!_started)
            {
                _started = true;
                if (Launch.GoTo != null) { GoTo(Launch.GoTo); }
                else if (Launch.SkipLogos) { ShowTitleScreen(); }
                else { ShowLogo(); }
            }
            if (_screenChangePending) { ApplyScreenChange(); }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
            if (_gridOverlay != null) { _gridOverlay.Draw(gameTime); }
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            GameProgressTracker.SaveAll();
            base.OnExiting(sender, args);
        }

        // Screens are changed between frames, so that the one that asked for the change is not updated after it;
        // the menus music goes on from one menu screen to the next, and stops for the others once the old screen is gone.
        private void SetScreen(DrawableGameComponent screen, bool menusMusic)
        {
            _nextScreen = screen;
            _nextScreenHasMenusMusic = menusMusic;
            _screenChangePending = true;
        }

        private void ApplyScreenChange()
        {
            if (_screen != null)
            {
                Components.Remove(_screen);
                _screen.Dispose();
            }
            if (_nextScreenHasMenusMusic && !_menusMusicPlaying)
            {
                _audio.PlayMusic(Launch.MenusMusic ?? MenusMusicAssetName);
            }
            else if (!_nextScreenHasMenusMusic && _menusMusicPlaying)
            {
                _audio.StopMusic();
            }
            _menusMusicPlaying = _nextScreenHasMenusMusic;
            _screen = _nextScreen;
            _nextScreen = null;
            _screenChangePending = false;
            if (!Components.Contains(_screen)) { Components.Add(_screen); }
        }

        private void ShowSignIn(bool singlePane)
        {
            if (!Guide.IsVisible) { Guide.ShowSignIn(singlePane ? 1 : MaxPlayers, false); }
        }

        private void EnsureUserIsSignedIn() { ShowSignIn(true); }

        #region Screens

        private void ShowLogo()
        {
            Logo logo = new Logo(this, LogoParametersAssetName);
            logo.Finished += delegate { ShowTitleScreen(); };
            SetScreen(logo, false);
        }

        private void ShowTitleScreen()
        {
            TitleScreen titleScreen = new TitleScreen(this);
            titleScreen.StartPressed += titleScreen_StartPressed;
            SetScreen(titleScreen, true);
        }

        // The pad that pressed Start leads the menus; a gamer that cannot be signed in plays as a guest.
        private void titleScreen_StartPressed(TitleScreen sender, EventArgs e)
        {
            _initiatingPlayer = sender.PlayerIndex;
            if (Gamer.SignedInGamers[_initiatingPlayer] == null) { EnsureUserIsSignedIn(); }
            ShowMenus(Menus.Page.MainMenu);
        }

        private void ShowMenus(Menus.Page page)
        {
            Menus menus = new Menus(this, _initiatingPlayer, page, _gameType);
            menus.CampaignSelected += menus_CampaignSelected;
            menus.MultiplayerSelected += menus_MultiplayerSelected;
            menus.NinjaSkillsSelected += delegate { ShowNinjaSkills(); };
            menus.HowToPlaySelected += delegate { ShowHowToPlay(); };
            menus.OptionsChanged += menus_OptionsChanged;
            SetScreen(menus, true);
        }

        private void menus_CampaignSelected(Menus sender, EventArgs e)
        {
            _gameType = GameType.Campaign;
            _difficultyLevel = sender.DifficultyLevel;
            ShowLevelSelect(LevelSelectMode.Campaign);
        }

        private void menus_MultiplayerSelected(Menus sender, EventArgs e)
        {
            _gameType = sender.GameType;
            _targetScore = sender.TargetScore;
            _aiPlayers = sender.AIPlayers;
            _aiAptitude = sender.AIAptitude;
            _friendlyFire = sender.FriendlyFire;
            ShowCharacterSelect();
        }

        private void menus_OptionsChanged(Menus sender, OptionsChangedEventArgs e)
        {
            _audio.MusicLevel = e.MusicLevel;
            _audio.EffectsLevel = e.EffectsLevel;
            GameOptions.MusicLevel = e.MusicLevel;
            GameOptions.EffectsLevel = e.EffectsLevel;
            GameOptions.Save();
        }

        private void ShowNinjaSkills()
        {
            NinjaSkillsScreen ninjaSkills = new NinjaSkillsScreen(this, _initiatingPlayer);
            ninjaSkills.Closed += delegate
            {
                GameProgressTracker.SaveAll();
                ShowMenus(Menus.Page.MainMenu);
            };
            SetScreen(ninjaSkills, true);
        }

        private void ShowHowToPlay()
        {
            HowToPlayScreen howToPlay = new HowToPlayScreen(this, _initiatingPlayer);
            howToPlay.Closed += delegate { ShowMenus(Menus.Page.MainMenu); };
            SetScreen(howToPlay, true);
        }

        private void ShowCharacterSelect()
        {
            CharacterSelect characterSelect = new CharacterSelect(this, _initiatingPlayer, _gameType, _aiPlayers);
            characterSelect.Finished += delegate(CharacterSelect sender, EventArgs e)
            {
                _characterSelect = sender;
                ShowLevelSelect(LevelSelectMode.Multiplayer);
            };
            characterSelect.Cancelled += delegate { ShowMenus(Menus.Page.MultiplayerSetup); };
            SetScreen(characterSelect, true);
        }

        private void ShowLevelSelect(LevelSelectMode mode)
        {
            LevelSelect levelSelect = new LevelSelect(this, _initiatingPlayer, mode);
            levelSelect.LevelSelected += levelSelect_LevelSelected;
            levelSelect.Cancelled += delegate
            {
                if (mode == LevelSelectMode.Multiplayer) { ShowCharacterSelect(); }
                else { ShowMenus(Menus.Page.CampaignSetup); }
            };
            SetScreen(levelSelect, true);
        }

        private void levelSelect_LevelSelected(LevelSelect sender, EventArgs e)
        {
            if (sender.Mode == LevelSelectMode.Multiplayer)
            {
                StartMultiplayerMatch(sender.SelectedLevelTemplateAssetName);
            }
            else
            {
                LevelId level = sender.SelectedLevel;
                if (level == CampaignLevels[0]) { ShowCutscene(new CampaignIntro(this, _initiatingPlayer), delegate { StartCampaignLevel(level, null); }); }
                else { StartCampaignLevel(level, null); }
            }
        }

        private void StartMultiplayerMatch(string levelTemplateAssetName)
        {
            MultiplayerMatch match = new MultiplayerMatch(this, _initiatingPlayer, levelTemplateAssetName, _gameType, _targetScore, _friendlyFire, _aiAptitude);
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
            {
                if (_characterSelect.IsPlaying(playerIndex))
                {
                    AddPlayer(match, playerIndex, _characterSelect.GetCharacterIndex(playerIndex), _characterSelect.GetTeam(playerIndex), _characterSelect.GetPlayerType(playerIndex));
                }
            }
            ShowLoadingScreen(match);
        }

        private void AddPlayer(MultiplayerMatch match, PlayerIndex playerIndex, int characterIndex, Team team, PlayerType playerType)
        {
            if (_gameType.IsTeamGameType()) { match.AddPlayer(playerIndex, characterIndex, team, playerType); }
            else { match.AddPlayer(playerIndex, characterIndex, playerType); }
        }

        private void ShowLoadingScreen(Match match)
        {
            match.Exited += delegate
            {
                GameProgressTracker.SaveAll();
                ShowMenus(Menus.Page.MainMenu);
            };
            LoadingScreen loadingScreen = new LoadingScreen(this, _initiatingPlayer, match);
            loadingScreen.Continued += loadingScreen_Continued;
            SetScreen(loadingScreen, false);
        }

        private void loadingScreen_Continued(LoadingScreen sender, EventArgs e)
        {
            sender.Match.Enabled = true;
            sender.Match.Visible = true;
            SetScreen(sender.Match, false);
        }

        private void ShowCutscene(Cutscene cutscene, Action next)
        {
            cutscene.Finished += delegate { next(); };
            SetScreen(cutscene, false);
        }

        private void ShowTrialScreen(TrialScreenMode mode, Action next)
        {
            TrialScreen trialScreen = new TrialScreen(this, _initiatingPlayer, mode);
            trialScreen.Closed += delegate { next(); };
            SetScreen(trialScreen, true);
        }

        #endregion

        #region Campaign

        private LevelId[] CampaignLevels
        {
            get { return Content.Load<MatchParameters>("gameparameters#" + Match.ParametersAssetName).Campaign.Levels; }
        }

        private LevelSelectParameters.LevelParameters GetLevelParameters(LevelSelectMode mode, LevelId level)
        {
            LevelSelectParameters parameters = Content.Load<LevelSelectParameters>(LevelSelect.ParametersAssetName);
            return (mode == LevelSelectMode.Multiplayer ? parameters.MultiplayerLevels : parameters.CampaignLevels).Parameters[level];
        }

        private void StartCampaignLevel(LevelId level, PlayerIndex? contender2)
        {
            CampaignMatch match = new CampaignMatch(this, _initiatingPlayer, contender2, GetLevelParameters(LevelSelectMode.Campaign, level).TemplateAssetName, _difficultyLevel);
            match.LevelCompleted += delegate { campaignMatch_LevelCompleted(level, match.Contender2PlayerIndex); };
            ShowLoadingScreen(match);
        }

        // Goes on to the next campaign level, through the trial screen in trial mode and the midpoint cutscene
        // at its place; after the last level comes the ending.
        private void campaignMatch_LevelCompleted(LevelId level, PlayerIndex? contender2)
        {
            GameProgressTracker.SaveAll();
            LevelId[] levels = CampaignLevels;
            int next = Array.IndexOf(levels, level) + 1;
            if (next == levels.Length)
            {
                ShowCutscene(new CampaignEnding(this, _initiatingPlayer), delegate { ShowMenus(Menus.Page.MainMenu); });
                return;
            }

            Action play = delegate { StartCampaignLevel(levels[next], contender2); };
            MatchParameters parameters = Content.Load<MatchParameters>("gameparameters#" + Match.ParametersAssetName);
            Action playNext = next == parameters.Campaign.MidPointCutscene.IndexOfLevelBeforePlay
                ? delegate { ShowCutscene(new CampaignMidPoint(this, _initiatingPlayer), play); }
                : play;
            if (!Guide.IsTrialMode)
            {
                playNext();
            }
            else if (GetLevelParameters(LevelSelectMode.Campaign, levels[next]).AvailableInTrial)
            {
                ShowTrialScreen(TrialScreenMode.NextLevel, playNext);
            }
            else
            {
                ShowTrialScreen(TrialScreenMode.ContinueTrial, delegate { ShowMenus(Menus.Page.MainMenu); });
            }
        }

        #endregion

        #region Launch shortcuts

        // -goto: straight to a screen (the level select is the campaign's: the multiplayer one follows the character select),
        // or to a match ("match") set up by -level, -gametype, -players, -aiplayers, -aiaptitude, -targetscore and -friendlyfire, led by pad One.
        private Dictionary<string, Action> GoToTargets
        {
            get
            {
                Dictionary<string, Action> targets = new Dictionary<string, Action>();
                targets.Add("titlescreen", ShowTitleScreen);
                targets.Add("mainmenu", delegate { ShowMenus(Menus.Page.MainMenu); });
                targets.Add("options", delegate { ShowMenus(Menus.Page.Options); });
                targets.Add("campaignsetup", delegate { ShowMenus(Menus.Page.CampaignSetup); });
                targets.Add("multiplayersetup", delegate { ShowMenus(_gameType == GameType.Campaign ? Menus.Page.CampaignSetup : Menus.Page.MultiplayerSetup); });
                targets.Add("howtoplay", ShowHowToPlay);
                targets.Add("ninjaskills", ShowNinjaSkills);
                targets.Add("characterselect", ShowCharacterSelect);
                targets.Add("levelselect", delegate { ShowLevelSelect(LevelSelectMode.Campaign); });
                targets.Add("match", GoToMatch);
                return targets;
            }
        }

        // A bad -goto, -gametype or -level is reported before the game window opens.
        private void ParseLaunchParameters()
        {
            if (Launch.GoTo != null && !GoToTargets.ContainsKey(Launch.GoTo.ToLowerInvariant()))
            {
                throw new CommandLineArgumentsException(string.Format("Argument \"goto\" has an unknown value \"{0}\".", Launch.GoTo));
            }
            _gameType = Launch.GameType != null ? ParseArgument<GameType>("gametype", Launch.GameType) : GameType.CrashMatch;
            _goToLevel = Launch.Level != null ? ParseArgument<LevelId>("level", Launch.Level) : LevelId.BrightLake;
        }

        private void GoTo(string name)
        {
            _initiatingPlayer = PlayerIndex.One;
            EnsureUserIsSignedIn();
            _aiPlayers = Launch.AIPlayers;
            GoToTargets[name.ToLowerInvariant()]();
        }

        // Pads One to -players are local players, the next ones AI players; each plays the character of its index.
        private void GoToMatch()
        {
            LevelId level = _goToLevel;
            int players = Math.Max(1, Launch.Players);
            if (_gameType == GameType.Campaign)
            {
                StartCampaignLevel(level, players > 1 ? (PlayerIndex?)PlayerIndex.Two : null);
                return;
            }

            MultiplayerMatch match = new MultiplayerMatch(this, _initiatingPlayer, GetLevelParameters(LevelSelectMode.Multiplayer, level).TemplateAssetName,
                _gameType, Launch.TargetScore > 0 ? Launch.TargetScore : DefaultTargetScore, Launch.FriendlyFire, Launch.AIAptitude);
            int contenders = Math.Min(MaxPlayers, players + Launch.AIPlayers);
            for (int i = 0; i < contenders; i++)
            {
                AddPlayer(match, (PlayerIndex)i, i, (Team)(i % 2), i < players ? PlayerType.Local : PlayerType.AI);
            }
            ShowLoadingScreen(match);
        }

        private static T ParseArgument<T>(string argumentName, string value) where T : struct
        {
            T result;
            if (!Enum.TryParse<T>(value, true, out result) || !Enum.IsDefined(typeof(T), result))
            {
                throw new CommandLineArgumentsException(string.Format("Argument \"{0}\" has an unknown value \"{1}\".", argumentName, value));
            }
            return result;
        }

        #endregion
    }
}

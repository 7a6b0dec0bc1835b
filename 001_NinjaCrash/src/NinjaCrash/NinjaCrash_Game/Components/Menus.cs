using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Circus;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Game.Gui;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.Video;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class Menus : DrawableGameComponent
    {
        private const string ParametersAssetName = "gameparameters#parameters\\menus";

        // Menu item ids of the main menu (MenusParameters.MainMenu).
        private const int CampaignMenuItem = 0;
        private const int MultiplayerMenuItem = 1;
        private const int NinjaSkillsMenuItem = 2;
        private const int HowToPlayMenuItem = 3;
        private const int OptionsMenuItem = 4;
        private const int QuitMenuItem = 5;

        // Screen item ids of the setup and options screens; the multiplayer game type menu's ids are the GameType values.
        private const int TargetScoreItem = 0;
        private const int AIPlayersItem = 1;
        private const int AIAptitudeItem = 2;
        private const int FriendlyFireItem = 3;
        private const int DifficultyItem = 4;
        private const int MusicLevelItem = 5;
        private const int EffectsLevelItem = 6;
        private const int ContinueItem = 7;

        // The AI aptitude list's item ids are tenths of the aptitude.
        private const float AIAptitudeListItemUnit = 0.1f;

        internal enum Page
        {
            MainMenu,
            CampaignSetup,
            MultiplayerGameType,
            MultiplayerSetup,
            Options,
            QuitConfirmation
        }

        private readonly PlayerIndex _playerIndex;
        private Page _page;
        private GameType _gameType;
        private ContentManager _content;
        private Scene _scene;
        private Menu _mainMenu;
        private Menu _multiplayerGameTypeMenu;
        private Screen _campaignSetupScreen;
        private Screen[] _setupScreens;
        private ScreenTemplate[] _setupScreenTemplates;
        private Screen _optionsScreen;
        private Renderable[] _quitConfirmation;
        private Renderable _howToPlayNewTag;
        private int _difficultyLevel;
        private int _targetScore;
        private int _aiPlayers;
        private float _aiAptitude;
        private bool _friendlyFire;

        public Menus(Microsoft.Xna.Framework.Game game, PlayerIndex playerIndex, Page page, GameType gameType)
            : base(game)
        {
            _playerIndex = playerIndex;
            _page = page;
            _gameType = gameType;
        }

        public event EventHandler<Menus, EventArgs> CampaignSelected;
        public event EventHandler<Menus, EventArgs> MultiplayerSelected;
        public event EventHandler<Menus, EventArgs> NinjaSkillsSelected;
        public event EventHandler<Menus, EventArgs> HowToPlaySelected;
        public event EventHandler<Menus, OptionsChangedEventArgs> OptionsChanged;

        public PlayerIndex PlayerIndex { get { return _playerIndex; } }
        public GameType GameType { get { return _gameType; } }
        public int DifficultyLevel { get { return _difficultyLevel; } }
        public int TargetScore { get { return _targetScore; } }
        public int AIPlayers { get { return _aiPlayers; } }
        public float AIAptitude { get { return _aiAptitude; } }
        public bool FriendlyFire { get { return _friendlyFire; } }

        protected override void LoadContent()
        {
            _content = new ArchiveContentManager(Game.Services, Game.Content.RootDirectory);
            Audio audio = (Audio)Game.Services.GetService(typeof(Audio));
            MenusParameters parameters = _content.Load<MenusParameters>(ParametersAssetName);
            _scene = new Scene(GraphicsDevice, _content);
            foreach (IRenderableTemplate background in parameters.Backgrounds)
            {
                _scene.Add(background, SceneDepth.Background);
            }
            _scene.Add(parameters.PlayerIcons[(int)_playerIndex], SceneDepth.HUD).Position = parameters.PlayerIconPosition;

            _mainMenu = new Menu(_content, _scene, audio, parameters.MainMenu);
            _mainMenu.SelectionMade += mainMenu_SelectionMade;
            _multiplayerGameTypeMenu = new Menu(_content, _scene, audio, parameters.MultiplayerGameTypeMenu);
            _multiplayerGameTypeMenu.SelectionMade += multiplayerGameTypeMenu_SelectionMade;
            _multiplayerGameTypeMenu.SelectionCancelled += multiplayerGameTypeMenu_SelectionCancelled;
            _campaignSetupScreen = CreateScreen(audio, parameters.CampaignSetupScreen);
            _setupScreenTemplates = new ScreenTemplate[]
            {
                parameters.CrashMatchSetupScreen,
                parameters.TeamCrashMatchSetupScreen,
                parameters.LastNinjaStandingSetupScreen,
                parameters.LastTeamStandingSetupScreen
            };
            _setupScreens = Array.ConvertAll(_setupScreenTemplates, template => CreateScreen(audio, template));
            _optionsScreen = CreateScreen(audio, parameters.OptionsScreen);
            _optionsScreen.ScreenItemValueChanged += optionsScreen_ScreenItemValueChanged;

            _quitConfirmation = new Renderable[parameters.QuitConfirmationRenderables.Length];
            for (int i = 0; i < _quitConfirmation.Length; i++)
            {
                _quitConfirmation[i] = _scene.Add(parameters.QuitConfirmationRenderables[i], SceneDepth.HUD);
                _quitConfirmation[i].Visible = false;
            }
            _howToPlayNewTag = _scene.Add(parameters.HowToPlayNewTag, SceneDepth.HUD);
            ShowPage(_page);
        }

        private Screen CreateScreen(Audio audio, ScreenTemplate template)
        {
            Screen screen = new Screen(_content, _scene, audio, template);
            screen.CommandIssued += screen_CommandIssued;
            screen.Cancelled += screen_Cancelled;
            return screen;
        }

        private void ShowPage(Page page)
        {
            HideMainMenu();
            _multiplayerGameTypeMenu.Hide();
            _campaignSetupScreen.Hide();
            foreach (Screen screen in _setupScreens)
            {
                screen.Hide();
            }
            _optionsScreen.Hide();
            foreach (Renderable renderable in _quitConfirmation)
            {
                renderable.Visible = page == Page.QuitConfirmation;
            }

            _page = page;
            switch (page)
            {
                case Page.MainMenu: _mainMenu.Show(); break;
                case Page.CampaignSetup: _campaignSetupScreen.Show(); break;
                case Page.MultiplayerGameType: _multiplayerGameTypeMenu.Show(); break;
                case Page.MultiplayerSetup: _setupScreens[(int)_gameType].Show(); break;
                case Page.Options:
                    _optionsScreen.SetValue(MusicLevelItem, GameOptions.MusicLevel);
                    _optionsScreen.SetValue(EffectsLevelItem, GameOptions.EffectsLevel);
                    _optionsScreen.Show();
                    break;
            }
        }

        private void GoToMainMenu() { ShowPage(Page.MainMenu); }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _scene.Update(elapsedSeconds);
            GamePadInputSource input = GamePadInputSource.FromPlayerIndex(_playerIndex);
            switch (_page)
            {
                case Page.MainMenu: _mainMenu.Update(input, elapsedSeconds); break;
                case Page.CampaignSetup: _campaignSetupScreen.Update(input, elapsedSeconds); break;
                case Page.MultiplayerGameType: _multiplayerGameTypeMenu.Update(input, elapsedSeconds); break;
                case Page.MultiplayerSetup: _setupScreens[(int)_gameType].Update(input, elapsedSeconds); break;
                case Page.Options: _optionsScreen.Update(input, elapsedSeconds); break;
                case Page.QuitConfirmation:
                    if (input.IsButtonPressed(Buttons.A) || input.IsButtonPressed(Buttons.Start)) { Game.Exit(); }
                    else if (input.IsButtonPressed(Buttons.B) || input.IsButtonPressed(Buttons.Back)) { GoToMainMenu(); }
                    break;
            }
            _howToPlayNewTag.Visible = _page == Page.MainMenu && !GameOptions.HowToPlayViewed;
        }

        private void mainMenu_SelectionMade(Menu sender, EventArgs e)
        {
            switch (sender.SelectedId)
            {
                case CampaignMenuItem: ShowPage(Page.CampaignSetup); break;
                case MultiplayerMenuItem: ShowPage(Page.MultiplayerGameType); break;
                case NinjaSkillsMenuItem: Raise(NinjaSkillsSelected); break;
                case HowToPlayMenuItem: Raise(HowToPlaySelected); break;
                case OptionsMenuItem: ShowPage(Page.Options); break;
                case QuitMenuItem: ShowPage(Page.QuitConfirmation); break;
            }
        }

        private void multiplayerGameTypeMenu_SelectionMade(Menu sender, EventArgs e)
        {
            _gameType = (GameType)sender.SelectedId;
            ShowPage(Page.MultiplayerSetup);
        }

        private void screen_CommandIssued(Screen sender, CommandIssuedEventArgs e)
        {
            if (sender == _optionsScreen)
            {
                GoToMainMenu();
            }
            else if (sender == _campaignSetupScreen)
            {
                _gameType = GameType.Campaign;
                _difficultyLevel = sender.GetValue(DifficultyItem);
                Raise(CampaignSelected);
            }
            else
            {
                ScreenTemplate template = _setupScreenTemplates[(int)_gameType];
                _targetScore = HasItem(template, TargetScoreItem) ? sender.GetValue(TargetScoreItem) : 0;
                _aiPlayers = sender.GetValue(AIPlayersItem);
                _aiAptitude = sender.GetValue(AIAptitudeItem) * AIAptitudeListItemUnit;
                _friendlyFire = HasItem(template, FriendlyFireItem) && sender.GetValue(FriendlyFireItem) != 0;
                Raise(MultiplayerSelected);
            }
        }

        // The setup screens of the games played for lives have no target score, those without teams no friendly fire.
        private static bool HasItem(ScreenTemplate template, int itemId)
        {
            return Array.Exists(template.ScreenItems, item => item.Id == itemId);
        }

        private void screen_Cancelled(Screen sender, EventArgs e)
        {
            ShowPage(sender == _optionsScreen || sender == _campaignSetupScreen ? Page.MainMenu : Page.MultiplayerGameType);
        }

        private void optionsScreen_ScreenItemValueChanged(Screen sender, ScreenItemValueChangedEventArgs e)
        {
            if (OptionsChanged != null)
            {
                OptionsChanged(this, new OptionsChangedEventArgs(_playerIndex, sender.GetValue(MusicLevelItem), sender.GetValue(EffectsLevelItem)));
            }
        }

        private void Raise(EventHandler<Menus, EventArgs> handler)
        {
            if (handler != null) { handler(this, EventArgs.Empty); }
        }

        private void multiplayerGameTypeMenu_SelectionCancelled(Menu sender, EventArgs e)
        {
            _multiplayerGameTypeMenu.Hide();
            GoToMainMenu();
        }

        private void HideMainMenu() { _mainMenu.Hide(); }

        public override void Draw(GameTime gameTime) { _scene.Draw(); }

        protected override void UnloadContent()
        {
            _scene.Clear();
            _content.Dispose();
        }
    }
}

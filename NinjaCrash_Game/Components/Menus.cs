/*
 * Front-end menus on one component. The pages are the main menu, campaign setup, multiplayer game
 * type, a setup screen for the chosen game type, options and quit confirmation. ShowPage hides
 * everything and shows one page, and Update forwards the owning pad to the visible page. Choices
 * either switch pages or copy settings into the public properties and raise CampaignSelected or
 * MultiplayerSelected for NCGame. The options screen raises OptionsChanged whenever one of its
 * values changes.
 */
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
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class Menus : DrawableGameComponent
    {
        /// <summary>
        /// Item ids in the main menu template.
        /// </summary>
        private const int CampaignMenuItem = 0;
        private const int MultiplayerMenuItem = 1;
        private const int NinjaSkillsMenuItem = 2;
        private const int HowToPlayMenuItem = 3;
        private const int OptionsMenuItem = 4;
        private const int QuitMenuItem = 5;

        /// <summary>
        /// Screen item ids read with GetValue.
        /// </summary>
        private const int TargetScoreItem = 0;
        private const int AIPlayersItem = 1;
        private const int AIAptitudeItem = 2;
        private const int FriendlyFireItem = 3;
        private const int DifficultyItem = 4;
        private const int MusicLevelItem = 5;
        private const int EffectsLevelItem = 6;

        /// <summary>
        /// The campaign setup screen's index equals GameType.Campaign, so the array built in
        /// LoadContent must follow GameType's numbering, with options last.
        /// </summary>
        private const int CampaignSetupScreen = (int)GameType.Campaign;
        private const int OptionsScreen = CampaignSetupScreen + 1;

        internal enum Page { MainMenu, CampaignSetup, MultiplayerGameType, MultiplayerSetup, Options, QuitConfirmation }

        private readonly PlayerIndex _playerIndex;
        private Page _page;
        private GameType _gameType;
        private ContentManager _content;
        private Scene _scene;
        private Menu _mainMenu, _multiplayerGameTypeMenu;
        // By GameType value (Campaign: the campaign setup), then the options screen.
        private Screen[] _screens;
        private ScreenTemplate[] _screenTemplates;
        private Renderable[] _quitConfirmation;
        private Renderable _howToPlayNewTag;

        public Menus(Microsoft.Xna.Framework.Game game, PlayerIndex playerIndex, Page page, GameType gameType)
            : base(game)
        {
            _playerIndex = playerIndex;
            _page = page;
            _gameType = gameType;
        }

        public event EventHandler<Menus, EventArgs> CampaignSelected, MultiplayerSelected, NinjaSkillsSelected, HowToPlaySelected;
        public event EventHandler<Menus, OptionsChangedEventArgs> OptionsChanged;

        public GameType GameType { get { return _gameType; } }
        public int DifficultyLevel { get; private set; }
        public int TargetScore { get; private set; }
        public int AIPlayers { get; private set; }
        public float AIAptitude { get; private set; }
        public bool FriendlyFire { get; private set; }

        protected override void LoadContent()
        {
            _content = new ArchiveContentManager(Game.Services, Game.Content.RootDirectory);
            Audio audio = (Audio)Game.Services.GetService(typeof(Audio));
            var parameters = _content.Load<MenusParameters>("gameparameters#parameters\\menus");
            _scene = new Scene(GraphicsDevice, _content);
            Array.ForEach(parameters.Backgrounds, background => _scene.Add(background, SceneDepth.Background));
            _scene.Add(parameters.PlayerIcons[(int)_playerIndex], SceneDepth.HUD).Position = parameters.PlayerIconPosition;
            _mainMenu = new Menu(_content, _scene, audio, parameters.MainMenu);
            _mainMenu.SelectionMade += mainMenu_SelectionMade;
            _multiplayerGameTypeMenu = new Menu(_content, _scene, audio, parameters.MultiplayerGameTypeMenu);
            _multiplayerGameTypeMenu.SelectionMade += (sender, e) =>
            {
                // Menu item ids must equal GameType values.
                _gameType = (GameType)sender.SelectedId;
                ShowPage(Page.MultiplayerSetup);
            };
            _multiplayerGameTypeMenu.SelectionCancelled += multiplayerGameTypeMenu_SelectionCancelled;
            // The order must match GameType values and OptionsScreen; see _screens.
            _screenTemplates = new[]
            {
                parameters.CrashMatchSetupScreen, parameters.TeamCrashMatchSetupScreen, parameters.LastNinjaStandingSetupScreen,
                parameters.LastTeamStandingSetupScreen, parameters.CampaignSetupScreen, parameters.OptionsScreen
            };
            _screens = Array.ConvertAll(_screenTemplates, template => new Screen(_content, _scene, audio, template));
            foreach (var screen in _screens)
            {
                screen.CommandIssued += screen_CommandIssued;
                // Backing out of a multiplayer setup returns to the game type list; every other
                // screen returns to the main menu.
                screen.Cancelled += delegate { ShowPage(_page == Page.MultiplayerSetup ? Page.MultiplayerGameType : Page.MainMenu); };
            }
            _screens[OptionsScreen].ScreenItemValueChanged += (sender, e) =>
            {
                // Both levels are sent on any change to the options screen.
                OptionsChanged?.Invoke(this, new OptionsChangedEventArgs(_playerIndex, sender.GetValue(MusicLevelItem), sender.GetValue(EffectsLevelItem)));
            };
            _quitConfirmation = Array.ConvertAll(parameters.QuitConfirmationRenderables, template => _scene.Add(template, SceneDepth.HUD));
            _howToPlayNewTag = _scene.Add(parameters.HowToPlayNewTag, SceneDepth.HUD);
            // Opens on whatever page NCGame asked for, for example options or a setup page.
            ShowPage(_page);
        }

        private Screen CurrentScreen
        {
            get
            {
                if (_page == Page.Options)
                    return _screens[OptionsScreen];
                if (_page == Page.CampaignSetup)
                    return _screens[CampaignSetupScreen];
                // The multiplayer setup screen for the current game type.
                if (_page == Page.MultiplayerSetup)
                    return _screens[(int)_gameType];
                return null;
            }
        }

        private void ShowPage(Page page)
        {
            HideMainMenu();
            _multiplayerGameTypeMenu.Hide();
            Array.ForEach(_screens, screen => screen.Hide());
            // The quit confirmation is plain renderables, shown only on its page.
            Array.ForEach(_quitConfirmation, renderable => renderable.Visible = page == Page.QuitConfirmation);
            _page = page;
            if (page == Page.MainMenu) { _mainMenu.Show(); }
            else if (page == Page.MultiplayerGameType) { _multiplayerGameTypeMenu.Show(); }
            else if (page == Page.Options)
            {
                // The options screen is seeded from the saved options each time it opens.
                _screens[OptionsScreen].SetValue(MusicLevelItem, GameOptions.MusicLevel);
                _screens[OptionsScreen].SetValue(EffectsLevelItem, GameOptions.EffectsLevel);
            }
            CurrentScreen?.Show();
        }

        private void GoToMainMenu() { ShowPage(Page.MainMenu); }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _scene.Update(elapsedSeconds);
            var input = GamePadInputSource.FromPlayerIndex(_playerIndex);
            // Setup and options pages hand input to CurrentScreen. On the quit page, A or Start
            // exits the game and B or Back returns.
            if (_page == Page.MainMenu) { _mainMenu.Update(input, elapsedSeconds); }
            else if (_page == Page.MultiplayerGameType) { _multiplayerGameTypeMenu.Update(input, elapsedSeconds); }
            else if (_page != Page.QuitConfirmation) { CurrentScreen.Update(input, elapsedSeconds); }
            else if (input.IsButtonPressed(Buttons.A) || input.IsButtonPressed(Buttons.Start)) { Game.Exit(); }
            else if (input.IsButtonPressed(Buttons.B) || input.IsButtonPressed(Buttons.Back)) { GoToMainMenu(); }
            // The "new" tag shows on the main menu until How To Play has been viewed.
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

        private void screen_CommandIssued(Screen sender, CommandIssuedEventArgs e)
        {
            // The issuing screen's template tells which items it actually has.
            var items = _screenTemplates[Array.IndexOf(_screens, sender)].ScreenItems;
            if (sender == _screens[OptionsScreen]) { GoToMainMenu(); }
            else if (sender == _screens[CampaignSetupScreen])
            {
                _gameType = GameType.Campaign;
                DifficultyLevel = sender.GetValue(DifficultyItem);
                Raise(CampaignSelected);
            }
            else
            {
                // A screen without a target score item gives 0.
                TargetScore = Array.Exists(items, item => item.Id == TargetScoreItem) ? sender.GetValue(TargetScoreItem) : 0;
                AIPlayers = sender.GetValue(AIPlayersItem);
                // The slider counts tenths. For example, 7 gives aptitude 0.7.
                AIAptitude = sender.GetValue(AIAptitudeItem) * 0.1f;
                // Friendly fire is on only if the screen has that item and it is nonzero.
                FriendlyFire = Array.Exists(items, item => item.Id == FriendlyFireItem) && sender.GetValue(FriendlyFireItem) != 0;
                Raise(MultiplayerSelected);
            }
        }

        private void Raise(EventHandler<Menus, EventArgs> handler) { handler?.Invoke(this, EventArgs.Empty); }

        private void multiplayerGameTypeMenu_SelectionCancelled(Menu sender, EventArgs e)
        {
            _multiplayerGameTypeMenu.Hide();
            GoToMainMenu();
        }

        private void HideMainMenu() { _mainMenu.Hide(); }

        public override void Draw(GameTime gameTime) { _scene.Draw(); }

        protected override void UnloadContent()
        {
            // The scene is cleared before the content it draws from is disposed.
            _scene.Clear();
            _content.Dispose();
        }
    }
}

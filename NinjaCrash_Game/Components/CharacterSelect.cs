/*
 * Pre-match screen where up to four pads join, pick characters and, in team games, pick sides.
 * Each pad moves between Absent, Choosing and Ready. The initiating pad starts with Start once the
 * blinking prompt says there are enough players, which fills the remaining slots with AI players,
 * or cancels with B while choosing. Every accepted input calls Refresh, which rebuilds all
 * renderables from the state arrays and chooses the prompt. NCGame reads the outcome through
 * IsPlaying, GetPlayerType, GetCharacterIndex and GetTeam.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Game.Gui;
using NinjaCrash.Templates;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.Video;
using NinjaCrash.Time;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class CharacterSelect : DrawableGameComponent
    {
        /// <summary>
        /// The order matters. B steps a state down by one, and IsPlaying's &gt;= Ready also counts
        /// AI slots.
        /// </summary>
        private enum PlayerState { Absent, Choosing, Ready, AI }

        private static readonly Random _random = new();

        private readonly PlayerIndex _initiatingPlayer;
        private readonly bool _teams;
        private readonly int _aiPlayers;
        /// <summary>
        /// These arrays are indexed by PlayerIndex value.
        /// </summary>
        private readonly PlayerState[] _states = new PlayerState[GameConstants.PlayerCount];
        private readonly int[] _characterIndices = new int[GameConstants.PlayerCount];
        private readonly Team[] _playerTeams = new Team[GameConstants.PlayerCount];
        private readonly List<Renderable> _renderables = new();
        /// <summary>
        /// Team-page arrows, blinked on their own timer.
        /// </summary>
        private readonly List<Renderable> _arrows = new();
        private ContentManager _content;
        private Scene _scene;
        private Timeline _timeline;
        private CharacterSelectParameters _parameters;
        private NinjaParameters.CharacterParameters[] _characters;
        private Renderable _pressStartPrompt, _insufficientPlayersPrompt, _promptRenderable;
        /// <summary>
        /// _teamSelect marks the second, team page. _finished stops input handling after Finished
        /// or Cancelled.
        /// </summary>
        private bool _teamSelect, _arrowsVisible = true, _finished;

        public CharacterSelect(Microsoft.Xna.Framework.Game game, PlayerIndex initiatingPlayer, GameType gameType, int aiPlayers)
            : base(game)
        {
            _initiatingPlayer = initiatingPlayer;
            _teams = gameType.IsTeamGameType();
            _aiPlayers = aiPlayers;
            // The initiating pad starts out choosing.
            _states[(int)initiatingPlayer] = PlayerState.Choosing;
        }

        public event EventHandler<CharacterSelect, EventArgs> Finished, Cancelled;

        public bool IsPlaying(PlayerIndex playerIndex) { return _states[(int)playerIndex] >= PlayerState.Ready; }

        public PlayerType GetPlayerType(PlayerIndex playerIndex) { return _states[(int)playerIndex] == PlayerState.AI ? PlayerType.AI : PlayerType.Local; }

        public int GetCharacterIndex(PlayerIndex playerIndex) { return _characterIndices[(int)playerIndex]; }

        public Team GetTeam(PlayerIndex playerIndex) { return _playerTeams[(int)playerIndex]; }

        protected override void LoadContent()
        {
            _content = new ArchiveContentManager(Game.Services, Game.Content.RootDirectory);
            _parameters = _content.Load<CharacterSelectParameters>("gameparameters#parameters\\characterselect");
            _characters = _content.Load<NinjaParameters>("gameparameters#" + Ninja.ParametersAssetName).Characters;
            _scene = new Scene(GraphicsDevice, _content);
            _pressStartPrompt = _scene.Add(_parameters.PressStartPrompt.Renderable, SceneDepth.HUD);
            _insufficientPlayersPrompt = _scene.Add(_parameters.InsufficientPlayersPrompt.Renderable, SceneDepth.HUD);
            _pressStartPrompt.Visible = _insufficientPlayersPrompt.Visible = false;
            _timeline = new Timeline();
            // A repeating event every 1/BlinkRate seconds.
            _timeline.AddEvent(ToggleArrowsVisibility, 1f / _parameters.TeamSelect.Arrows.BlinkRate, true);
            // Starts at the first selectable character from index 0.
            _characterIndices[(int)_initiatingPlayer] = NextSelectableCharacter((int)_initiatingPlayer, 0);
            Refresh();
        }

        /// <summary>
        /// Counts pad indices 0 to 3 that satisfy the predicate.
        /// </summary>
        private int Count(Predicate<int> predicate) { return Array.FindAll(new[] { 0, 1, 2, 3 }, predicate).Length; }

        private void Refresh()
        {
            // Every renderable is disposed and rebuilt on each refresh.
            _renderables.ForEach(renderable => renderable.Dispose());
            _renderables.Clear();
            _arrows.Clear();
            var avatarSelect = _parameters.AvatarSelect;
            var teamSelect = _parameters.TeamSelect;
            Array.ForEach(_teamSelect ? teamSelect.Backgrounds : avatarSelect.Backgrounds, template => Add(template, Vector2.Zero, SceneDepth.Background));
            Array.ForEach(_teamSelect ? teamSelect.Foregrounds : avatarSelect.Foregrounds, template => Add(template, Vector2.Zero, SceneDepth.Foreground));
            for (int player = 0; player < GameConstants.PlayerCount; player++)
            {
                PlayerState state = _states[player];
                if (_teamSelect)
                {
                    if (state != PlayerState.Ready) { continue; }
                    bool ninja = _playerTeams[player] == Team.Ninja;
                    // The Ninja team sits at a quarter of the width, the Undead team at three
                    // quarters, each pad at its own height.
                    var position = new Vector2(Scene.VirtualWidth * (ninja ? 1 : 3) / 4f, teamSelect.Players[player].Height);
                    Add(teamSelect.Players[player].Icon, position);
                    // The arrow points toward the other side.
                    _arrows.Add(Add(ninja ? teamSelect.Arrows.RightArrowIcon : teamSelect.Arrows.LeftArrowIcon, position));
                    continue;
                }
                Vector2 anchor = avatarSelect.PlayerIcons[player].Position;
                Add(avatarSelect.PlayerIcons[player], Vector2.Zero);
                if (state == PlayerState.Absent)
                {
                    Add(avatarSelect.SelectPrompt, anchor);
                    continue;
                }
                int characterIndex = _characterIndices[player];
                var character = _characters[characterIndex];
                // Greyed when a choosing pad is on a character that is locked or taken.
                Vector4 color = state == PlayerState.Choosing && !IsSelectable(player, characterIndex) ? avatarSelect.CharaterUnavailableColor : Vector4.One;
                Add(character.CharacterSelectBackdrop, anchor).Color = color;
                Add(character.CharacterSelectSprite, anchor).Color = color;
                if (IsLocked(player, characterIndex)) { Add(avatarSelect.CharacterLockedIcon, anchor); }
                Add(state == PlayerState.Choosing ? avatarSelect.ArrowsRenderable : avatarSelect.ReadySprite, anchor);
            }
            _arrows.ForEach(arrow => arrow.Visible = _arrowsVisible);
            int joined = Count(i => _states[i] != PlayerState.Absent);
            // No prompt while any pad is still choosing. On the team page it offers Start when AI
            // filling would give both teams a player. On the character page it does so when joined
            // plus AI players reach MinCompetitivePlayers; for example, 1 joined plus 2 AI against
            // a minimum of 2. Otherwise it shows the insufficient-players prompt.
            Renderable prompt = Count(i => _states[i] == PlayerState.Choosing) > 0 ? null
                : (_teamSelect ? FillWithAIPlayers(false) : joined + AIPlayerCount(joined) >= GameConstants.MinCompetitivePlayers)
                ? _pressStartPrompt : _insufficientPlayersPrompt;
            // An unchanged prompt keeps its blink phase.
            if (prompt == _promptRenderable) { return; }
            _promptRenderable?.Visible = false;
            // The old prompt's blink event is cancelled before a new one is scheduled.
            _timeline.CancelAll(TogglePromptVisibility);
            _promptRenderable = prompt;
            if (prompt != null)
            {
                prompt.Visible = true;
                _timeline.AddEvent(TogglePromptVisibility, 1f / (prompt == _pressStartPrompt ? _parameters.PressStartPrompt : _parameters.InsufficientPlayersPrompt).BlinkRate, true);
            }
        }

        private Renderable Add(IRenderableTemplate template, Vector2 position, SceneDepth depth = SceneDepth.HUD)
        {
            Renderable renderable = _scene.Add(template, depth);
            renderable.Position = position;
            _renderables.Add(renderable);
            return renderable;
        }

        private bool IsLocked(int player, int characterIndex)
        {
            var tracker = GameProgressTracker.FromPlayerIndex((PlayerIndex)player) ?? GameProgressTracker.FromPlayerIndex(_initiatingPlayer);
            // Uses the pad's own tracker, else the initiating player's, else the character's
            // UnlockedAtStart flag.
            return tracker != null ? !tracker.IsCharacterUnlocked(characterIndex) : !_characters[characterIndex].UnlockedAtStart;
        }

        private bool IsSelectable(int player, int characterIndex)
        {
            if (IsLocked(player, characterIndex))
                return false;
            // Selectable only if unlocked and held by no other Ready or AI pad.
            return Count(i => i != player && _states[i] >= PlayerState.Ready && _characterIndices[i] == characterIndex) == 0;
        }

        private int NextSelectableCharacter(int player, int start)
        {
            // The search wraps around. For example, 5 characters starting at 3 try 3, 4, 0, 1, 2.
            // It returns start if none is free.
            for (int i = start; i < start + _characters.Length; i++)
            {
                if (IsSelectable(player, i % _characters.Length)) { return i % _characters.Length; }
            }
            return start;
        }

        private int TeamCount(Team team) { return Count(i => _states[i] == PlayerState.Ready && _playerTeams[i] == team); }

        /// <summary>
        /// AI players are limited to the free slots. For example, 3 requested with 2 joined gives
        /// 2.
        /// </summary>
        private int AIPlayerCount(int joined) { return Math.Min(_aiPlayers, GameConstants.PlayerCount - joined); }

        // apply false: only counts; says whether both teams have players.
        private bool FillWithAIPlayers(bool apply)
        {
            // Only Ready pads are counted here.
            int ninjas = TeamCount(Team.Ninja), undead = TeamCount(Team.Undead);
            int aiPlayers = AIPlayerCount(ninjas + undead);
            for (int i = 0; i < GameConstants.PlayerCount; i++)
            {
                // Every slot that is not Ready takes one AI until the allowance runs out.
                if (_states[i] == PlayerState.Ready || aiPlayers-- <= 0) { continue; }
                // Each AI joins the smaller team, with ties going to Ninja.
                Team team = ninjas <= undead ? Team.Ninja : Team.Undead;
                if (team == Team.Ninja) { ninjas++; } else { undead++; }
                if (apply)
                {
                    // A random starting point spreads AI characters across the roster.
                    _characterIndices[i] = NextSelectableCharacter(i, _random.Next(_characters.Length));
                    _playerTeams[i] = team;
                    _states[i] = PlayerState.AI;
                }
            }
            return ninjas > 0 && undead > 0;
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _timeline.AddTime(elapsedSeconds);
            _scene.Update(elapsedSeconds);
            bool teamSelect = _teamSelect;
            // Stops at once if a pad finished or switched page, so the remaining pads' presses are
            // not applied to the wrong page.
            for (int player = 0; player < GameConstants.PlayerCount && !_finished && teamSelect == _teamSelect; player++)
            {
                UpdatePlayer(player, GamePadInputSource.FromPlayerIndex((PlayerIndex)player));
            }
        }

        private void UpdatePlayer(int player, GamePadInputSource input)
        {
            // Branches are tried in order and the first match wins. On the character page, B
            // cancels for the leader while choosing and otherwise steps a state back (Ready to
            // Choosing, Choosing to Absent).
            PlayerState state = _states[player];
            bool a = input.IsButtonPressed(Buttons.A), b = input.IsButtonPressed(Buttons.B), leftOrRight = input.IsLeftPressed || input.IsRightPressed;
            // Only the initiating pad can start, and only while the press-start prompt is showing.
            bool leader = player == (int)_initiatingPlayer, go = leader && input.IsButtonPressed(Buttons.Start) && _promptRenderable == _pressStartPrompt;
            // Left picks Ninja, right picks Undead.
            Team team = input.IsLeftPressed ? Team.Ninja : Team.Undead;
            // Start ends selection at once in non-team games, or from the team page.
            if (go && (_teamSelect || !_teams))
            {
                FillWithAIPlayers(true);
                _finished = true;
                Finished?.Invoke(this, EventArgs.Empty);
                return;
            }
            // The leader's B returns from the team page to character selection.
            if (_teamSelect && leader && b) { _teamSelect = false; }
            else if (_teamSelect)
            {
                // Ignored unless the pad is Ready, pressed a direction toward a different team,
                // and that team is not full.
                if (state != PlayerState.Ready || !leftOrRight || _playerTeams[player] == team
                    || TeamCount(team) >= GameConstants.MaxPlayersPerTeam) { return; }
                _playerTeams[player] = team;
            }
            else if (go)
            {
                int joined = 0;
                for (int i = 0; i < GameConstants.PlayerCount; i++)
                {
                    // Initial teams alternate in pad order among Ready pads: the 1st Ninja, the
                    // 2nd Undead, the 3rd Ninja.
                    _playerTeams[i] = _states[i] == PlayerState.Ready && joined++ % 2 == 1 ? Team.Undead : Team.Ninja;
                }
                _teamSelect = true;
            }
            else if (state == PlayerState.Absent && (a || input.IsButtonPressed(Buttons.Start)))
            {
                // A joining pad starts searching at its own index, so pads tend to begin on
                // different characters.
                _states[player] = PlayerState.Choosing;
                _characterIndices[player] = NextSelectableCharacter(player, player);
            }
            else if (state == PlayerState.Choosing && a && IsSelectable(player, _characterIndices[player])) { _states[player] = PlayerState.Ready; }
            else if (state == PlayerState.Choosing && b && leader)
            {
                // Only the leader can leave the screen, and only while choosing.
                _finished = true;
                Cancelled?.Invoke(this, EventArgs.Empty);
                return;
            }
            else if (state != PlayerState.Absent && b) { _states[player]--; }
            else if (state == PlayerState.Choosing && leftOrRight)
            {
                // Adding length - 1 is a step left modulo the roster. For example, 0 becomes 4
                // with 5 characters.
                _characterIndices[player] = (_characterIndices[player] + (input.IsLeftPressed ? _characters.Length - 1 : 1)) % _characters.Length;
            }
            else { return; }
            Refresh();
        }

        private void ToggleArrowsVisibility()
        {
            _arrowsVisible = !_arrowsVisible;
            _arrows.ForEach(arrow => arrow.Visible = _arrowsVisible);
        }

        public override void Draw(GameTime gameTime) { _scene.Draw(); }

        protected override void UnloadContent() { _content.Dispose(); }

        public bool Teams { get { return _teams; } }

        private void TogglePromptVisibility() { _promptRenderable.Visible = !_promptRenderable.Visible; }
    }
}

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
    // Each pad joins and picks a character (avatar select); in team game types the players then pick their team.
    // The empty places go to the AI players that the setup screen asked for.
    internal sealed partial class CharacterSelect : DrawableGameComponent
    {
        private const string ParametersAssetName = "gameparameters#parameters\\characterselect";
        private const int MaxPlayers = 4;

        private static readonly Random _random = new Random();

        private enum PlayerState
        {
            Absent,
            Choosing,
            Ready,
            AI
        }

        private readonly PlayerIndex _initiatingPlayer;
        private readonly bool _teams;
        private readonly int _aiPlayers;
        private readonly PlayerState[] _states = new PlayerState[MaxPlayers];
        private readonly int[] _characterIndices = new int[MaxPlayers];
        private readonly Team[] _playerTeams = new Team[MaxPlayers];
        private readonly List<Renderable>[] _playerRenderables = new List<Renderable>[MaxPlayers];
        private readonly List<Renderable> _arrows = new List<Renderable>();
        private readonly List<Renderable> _avatarSelectRenderables = new List<Renderable>();
        private readonly List<Renderable> _teamSelectRenderables = new List<Renderable>();
        private ContentManager _content;
        private Scene _scene;
        private Timeline _timeline;
        private CharacterSelectParameters _parameters;
        private NinjaParameters.CharacterParameters[] _characters;
        private Renderable _pressStartPrompt;
        private Renderable _insufficientPlayersPrompt;
        private Renderable _promptRenderable;
        private bool _teamSelect;
        private bool _arrowsVisible = true;
        private bool _finished;

        public CharacterSelect(Microsoft.Xna.Framework.Game game, PlayerIndex initiatingPlayer, GameType gameType, int aiPlayers)
            : base(game)
        {
            _initiatingPlayer = initiatingPlayer;
            _teams = gameType.IsTeamGameType();
            _aiPlayers = aiPlayers;
            for (int i = 0; i < MaxPlayers; i++)
            {
                _playerRenderables[i] = new List<Renderable>();
            }
            _states[(int)initiatingPlayer] = PlayerState.Choosing;
        }

        public event EventHandler<CharacterSelect, EventArgs> Finished;
        public event EventHandler<CharacterSelect, EventArgs> Cancelled;

        public bool IsPlaying(PlayerIndex playerIndex) { return _states[(int)playerIndex] >= PlayerState.Ready; }

        public PlayerType GetPlayerType(PlayerIndex playerIndex)
        {
            return _states[(int)playerIndex] == PlayerState.AI ? PlayerType.AI : PlayerType.Local;
        }

        public int GetCharacterIndex(PlayerIndex playerIndex) { return _characterIndices[(int)playerIndex]; }

        public Team GetTeam(PlayerIndex playerIndex) { return _playerTeams[(int)playerIndex]; }

        protected override void LoadContent()
        {
            _content = new ArchiveContentManager(Game.Services, Game.Content.RootDirectory);
            _parameters = _content.Load<CharacterSelectParameters>(ParametersAssetName);
            _characters = _content.Load<NinjaParameters>("gameparameters#" + Ninja.ParametersAssetName).Characters;
            _scene = new Scene(GraphicsDevice, _content);
            AddAll(_avatarSelectRenderables, _parameters.AvatarSelect.Backgrounds, _parameters.AvatarSelect.Foregrounds);
            AddAll(_teamSelectRenderables, _parameters.TeamSelect.Backgrounds, _parameters.TeamSelect.Foregrounds);
            _pressStartPrompt = _scene.Add(_parameters.PressStartPrompt.Renderable, SceneDepth.HUD);
            _insufficientPlayersPrompt = _scene.Add(_parameters.InsufficientPlayersPrompt.Renderable, SceneDepth.HUD);
            _pressStartPrompt.Visible = false;
            _insufficientPlayersPrompt.Visible = false;
            _timeline = new Timeline();
            _timeline.AddEvent(ToggleArrowsVisibility, 1f / _parameters.TeamSelect.Arrows.BlinkRate, true);
            _characterIndices[(int)_initiatingPlayer] = NextSelectableCharacter((int)_initiatingPlayer, 0);
            ShowTeamSelect(false);
        }

        private void AddAll(List<Renderable> renderables, IRenderableTemplate[] backgrounds, IRenderableTemplate[] foregrounds)
        {
            foreach (IRenderableTemplate background in backgrounds)
            {
                renderables.Add(_scene.Add(background, SceneDepth.Background));
            }
            foreach (IRenderableTemplate foreground in foregrounds)
            {
                renderables.Add(_scene.Add(foreground, SceneDepth.Foreground));
            }
        }

        private void ShowTeamSelect(bool teamSelect)
        {
            _teamSelect = teamSelect;
            _avatarSelectRenderables.ForEach(renderable => renderable.Visible = !teamSelect);
            _teamSelectRenderables.ForEach(renderable => renderable.Visible = teamSelect);
            RefreshPlayers();
        }

        private int Count(Predicate<int> predicate)
        {
            int count = 0;
            for (int i = 0; i < MaxPlayers; i++)
            {
                count += predicate(i) ? 1 : 0;
            }
            return count;
        }

        // Once every player that joined is ready, a blinking prompt says whether the players may go on.
        private void RefreshPlayers()
        {
            for (int i = 0; i < MaxPlayers; i++)
            {
                RefreshPlayer(i);
            }
            int joined = Count(i => _states[i] != PlayerState.Absent);
            if (Count(i => _states[i] == PlayerState.Choosing) > 0) { ShowPrompt(null, 0f); }
            else if (_teamSelect ? AreTeamsValid() : joined + AIPlayerCount(joined) >= 2) { ShowPrompt(_pressStartPrompt, _parameters.PressStartPrompt.BlinkRate); }
            else { ShowPrompt(_insufficientPlayersPrompt, _parameters.InsufficientPlayersPrompt.BlinkRate); }
        }

        private void RefreshPlayer(int player)
        {
            foreach (Renderable renderable in _playerRenderables[player])
            {
                renderable.Dispose();
                _arrows.Remove(renderable);
            }
            _playerRenderables[player].Clear();

            PlayerState state = _states[player];
            if (_teamSelect)
            {
                if (state == PlayerState.Ready)
                {
                    CharacterSelectParameters.TeamSelectPlayerParameters parameters = _parameters.TeamSelect.Players[player];
                    bool ninja = _playerTeams[player] == Team.Ninja;
                    Vector2 position = new Vector2(Scene.VirtualWidth * (ninja ? 1 : 3) / 4f, parameters.Height);
                    Add(player, parameters.Icon, position);
                    Renderable arrow = Add(player, ninja ? _parameters.TeamSelect.Arrows.RightArrowIcon : _parameters.TeamSelect.Arrows.LeftArrowIcon, position);
                    arrow.Visible = _arrowsVisible;
                    _arrows.Add(arrow);
                }
                return;
            }

            CharacterSelectParameters.AvatarSelectParameters avatarSelect = _parameters.AvatarSelect;
            Vector2 anchor = avatarSelect.PlayerIcons[player].Position;
            Add(player, avatarSelect.PlayerIcons[player], Vector2.Zero);
            if (state == PlayerState.Absent)
            {
                Add(player, avatarSelect.SelectPrompt, anchor);
                return;
            }
            int characterIndex = _characterIndices[player];
            Renderable backdrop = Add(player, _characters[characterIndex].CharacterSelectBackdrop, anchor);
            Renderable sprite = Add(player, _characters[characterIndex].CharacterSelectSprite, anchor);
            if (state == PlayerState.Choosing && !IsSelectable(player, characterIndex))
            {
                backdrop.Color = avatarSelect.CharaterUnavailableColor;
                sprite.Color = avatarSelect.CharaterUnavailableColor;
            }
            if (IsLocked(player, characterIndex))
            {
                Add(player, avatarSelect.CharacterLockedIcon, anchor);
            }
            Add(player, state == PlayerState.Choosing ? avatarSelect.ArrowsRenderable : avatarSelect.ReadySprite, anchor);
        }

        private Renderable Add(int player, IRenderableTemplate template, Vector2 position)
        {
            Renderable renderable = _scene.Add(template, SceneDepth.HUD);
            renderable.Position = position;
            _playerRenderables[player].Add(renderable);
            return renderable;
        }

        private void ShowPrompt(Renderable prompt, float blinkRate)
        {
            if (prompt == _promptRenderable) { return; }
            if (_promptRenderable != null) { _promptRenderable.Visible = false; }
            _timeline.CancelAll(TogglePromptVisibility);
            _promptRenderable = prompt;
            if (prompt != null)
            {
                prompt.Visible = true;
                _timeline.AddEvent(TogglePromptVisibility, 1f / blinkRate, true);
            }
        }

        private bool IsLocked(int player, int characterIndex)
        {
            GameProgressTracker tracker = GameProgressTracker.FromPlayerIndex((PlayerIndex)player) ?? GameProgressTracker.FromPlayerIndex(_initiatingPlayer);
            return tracker != null ? !tracker.IsCharacterUnlocked(characterIndex) : !_characters[characterIndex].UnlockedAtStart;
        }

        private bool IsSelectable(int player, int characterIndex)
        {
            return !IsLocked(player, characterIndex) &&
                Count(i => i != player && _states[i] >= PlayerState.Ready && _characterIndices[i] == characterIndex) == 0;
        }

        // The first selectable character from start on, or start if none is.
        private int NextSelectableCharacter(int player, int start)
        {
            for (int i = 0; i < _characters.Length; i++)
            {
                if (IsSelectable(player, (start + i) % _characters.Length)) { return (start + i) % _characters.Length; }
            }
            return start;
        }

        private int AIPlayerCount(int joined) { return Math.Min(_aiPlayers, MaxPlayers - joined); }

        // The AI players go to the smaller team one by one; a team has at most half of the players.
        private bool AreTeamsValid()
        {
            int ninjas = Count(i => _states[i] == PlayerState.Ready && _playerTeams[i] == Team.Ninja);
            int undead = Count(i => _states[i] == PlayerState.Ready && _playerTeams[i] == Team.Undead);
            for (int i = AIPlayerCount(ninjas + undead); i > 0; i--)
            {
                if (ninjas <= undead) { ninjas++; } else { undead++; }
            }
            return ninjas > 0 && undead > 0;
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _timeline.AddTime(elapsedSeconds);
            _scene.Update(elapsedSeconds);
            for (int player = 0; player < MaxPlayers && !_finished; player++)
            {
                GamePadInputSource input = GamePadInputSource.FromPlayerIndex((PlayerIndex)player);
                bool teamSelect = _teamSelect;
                if (_teamSelect) { UpdateTeamSelect(player, input); }
                else { UpdateAvatarSelect(player, input); }
                if (teamSelect != _teamSelect) { break; }
            }
        }

        private void UpdateAvatarSelect(int player, GamePadInputSource input)
        {
            switch (_states[player])
            {
                case PlayerState.Absent:
                    if (input.IsButtonPressed(Buttons.A) || input.IsButtonPressed(Buttons.Start))
                    {
                        _states[player] = PlayerState.Choosing;
                        _characterIndices[player] = NextSelectableCharacter(player, player);
                        RefreshPlayers();
                    }
                    break;
                case PlayerState.Choosing:
                    if (input.IsButtonPressed(Buttons.A) && IsSelectable(player, _characterIndices[player]))
                    {
                        _states[player] = PlayerState.Ready;
                        RefreshPlayers();
                    }
                    else if (input.IsButtonPressed(Buttons.B) && player == (int)_initiatingPlayer)
                    {
                        _finished = true;
                        if (Cancelled != null) { Cancelled(this, EventArgs.Empty); }
                    }
                    else if (input.IsButtonPressed(Buttons.B))
                    {
                        _states[player] = PlayerState.Absent;
                        RefreshPlayers();
                    }
                    else if (input.IsLeftPressed || input.IsRightPressed)
                    {
                        _characterIndices[player] = (_characterIndices[player] + (input.IsLeftPressed ? _characters.Length - 1 : 1)) % _characters.Length;
                        RefreshPlayer(player);
                    }
                    break;
                case PlayerState.Ready:
                    if (input.IsButtonPressed(Buttons.B))
                    {
                        _states[player] = PlayerState.Choosing;
                        RefreshPlayers();
                    }
                    else if (player == (int)_initiatingPlayer && input.IsButtonPressed(Buttons.Start) && _promptRenderable == _pressStartPrompt)
                    {
                        if (!_teams)
                        {
                            Finish();
                            return;
                        }
                        int joined = 0;
                        for (int i = 0; i < MaxPlayers; i++)
                        {
                            _playerTeams[i] = _states[i] == PlayerState.Ready && joined++ % 2 == 1 ? Team.Undead : Team.Ninja;
                        }
                        ShowTeamSelect(true);
                    }
                    break;
            }
        }

        private void UpdateTeamSelect(int player, GamePadInputSource input)
        {
            if (_states[player] != PlayerState.Ready) { return; }
            Team team = input.IsLeftPressed ? Team.Ninja : Team.Undead;
            if (player == (int)_initiatingPlayer && input.IsButtonPressed(Buttons.B))
            {
                ShowTeamSelect(false);
            }
            else if (player == (int)_initiatingPlayer && input.IsButtonPressed(Buttons.Start) && _promptRenderable == _pressStartPrompt)
            {
                Finish();
            }
            else if ((input.IsLeftPressed || input.IsRightPressed) && _playerTeams[player] != team &&
                Count(i => _states[i] == PlayerState.Ready && _playerTeams[i] == team) < MaxPlayers / 2)
            {
                _playerTeams[player] = team;
                RefreshPlayers();
            }
        }

        // Gives the empty places to the AI players: a random selectable character each, and the smaller team.
        private void Finish()
        {
            int joined = Count(i => _states[i] == PlayerState.Ready);
            int ninjas = Count(i => _states[i] == PlayerState.Ready && _playerTeams[i] == Team.Ninja);
            int aiPlayers = AIPlayerCount(joined);
            for (int i = 0; i < MaxPlayers; i++)
            {
                if (_states[i] == PlayerState.Ready) { continue; }
                _states[i] = PlayerState.Absent;
                if (aiPlayers-- <= 0) { continue; }
                List<int> characters = new List<int>();
                for (int c = 0; c < _characters.Length; c++)
                {
                    if (IsSelectable(i, c)) { characters.Add(c); }
                }
                _characterIndices[i] = characters[_random.Next(characters.Count)];
                _playerTeams[i] = ninjas <= joined - ninjas ? Team.Ninja : Team.Undead;
                ninjas += _playerTeams[i] == Team.Ninja ? 1 : 0;
                joined++;
                _states[i] = PlayerState.AI;
            }
            _finished = true;
            if (Finished != null) { Finished(this, EventArgs.Empty); }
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

using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Game.Gui;
using NinjaCrash.Video;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework.GamerServices;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class MultiplayerMatch : Match
    {
        private void pauseMenu_SelectionCancelled(Menu sender, EventArgs e) { Resume(); }
        private void DisposeRenderable(Renderable renderable) { if (renderable != null) { renderable.Dispose(); } }
        public int TargetScore { get { return _targetScore; } }

        protected override void Pause(PlayerIndex playerIndex)
        {
            _pauseMenu = playerIndex == _initiatingPlayer ? _hostPauseMenu : _guestPauseMenu;
            base.Pause(playerIndex);
        }

        public void AddPlayer(PlayerIndex playerIndex, int characterIndex, PlayerType playerType)
        {
            AddPlayer(playerIndex, characterIndex, (int) playerIndex, playerType);
        }

        public void AddPlayer(PlayerIndex playerIndex, int characterIndex, Team team, PlayerType playerType)
        {
            AddPlayer(playerIndex, characterIndex, (int) team, playerType);
        }

        private void ToggleWinnerMessageVisibility()
        {
            _winnerMessage.Visible = !_winnerMessage.Visible;
        }

        // Menu item ids of the pause and match over menus.
        private const int ResumeItemId = 0;
        private const int RestartItemId = 1;
        private const int QuitItemId = 2;

        private static readonly JoinedPlayerComparer _joinedPlayerComparer = new JoinedPlayerComparer();

        private readonly List<JoinedPlayer> _joinedPlayers = new List<JoinedPlayer>();
        private readonly List<Contender> _killedThisUpdate = new List<Contender>();
        private readonly List<PlayerStats> _playerStats = new List<PlayerStats>();
        private readonly int[] _teamValues = new int[GameConstants.PlayerCount];
        private readonly int[] _shownTeamValues = new int[GameConstants.PlayerCount];
        private readonly bool[] _teamPresent = new bool[GameConstants.PlayerCount];
        private readonly int _initialTargetScore;
        private readonly float _aiAptitude;
        private int _targetScore;
        private Menu _hostPauseMenu;
        private Menu _guestPauseMenu;
        private Menu _matchOverMenu;
        private Renderable _winnerMessage;
        private BitmapText[] _teamScoreTexts;
        private Renderable[] _teamWinTexts;
        private bool _matchOver;
        private bool _matchOverMenuEnabled;
        private bool _suddenDeath;

        public MultiplayerMatch(Microsoft.Xna.Framework.Game game, PlayerIndex initiatingPlayer, string levelTemplateAssetName, GameType gameType,
            int targetScore, bool friendlyFire, float aiAptitude)
            : base(game, initiatingPlayer, levelTemplateAssetName, gameType, friendlyFire)
        {
            _initialTargetScore = targetScore;
            _aiAptitude = aiAptitude;
        }

        private void AddPlayer(PlayerIndex playerIndex, int characterIndex, int team, PlayerType playerType)
        {
            _joinedPlayers.Add(new JoinedPlayer { PlayerIndex = playerIndex, CharacterIndex = characterIndex, Team = team, PlayerType = playerType });
        }

        private bool UsesLives
        {
            get { return _parameters.StartingLifeCount[(int)GameType] > 0; }
        }

        protected override bool CanPause
        {
            get { return !_matchOver; }
        }

        protected override void OnBegin()
        {
            MatchParameters.MultiplayerParameters multiplayer = _parameters.Multiplayer;

            _hostPauseMenu = CreateMenu(multiplayer.HostPauseMenu);
            _hostPauseMenu.SelectionCancelled += pauseMenu_SelectionCancelled;
            _guestPauseMenu = CreateMenu(multiplayer.GuestPauseMenu);
            _guestPauseMenu.SelectionCancelled += pauseMenu_SelectionCancelled;
            _matchOverMenu = CreateMenu(multiplayer.MatchOverMenu);
            _targetScore = _initialTargetScore;
            _winnerMessage = null;
            _matchOver = false;
            _matchOverMenuEnabled = false;
            _suddenDeath = false;

            // Teams start at their own start points; in free-for-all types players alternate between the two sides.
            LevelTemplate.MultiplayerParameters startPoints = _level.Multiplayer;
            int[][] sides =
            {
                new int[] { startPoints.NinjaStartPoint1Index, startPoints.NinjaStartPoint2Index },
                new int[] { startPoints.UndeadStartPoint1Index, startPoints.UndeadStartPoint2Index }
            };
            int[] sideCounts = new int[sides.Length];
            int lives = _parameters.StartingLifeCount[(int)GameType];
            int lanternCount = multiplayer.GameTypes[GameType].LanternCount;

            _joinedPlayers.Sort(_joinedPlayerComparer.Compare);
            for (int i = 0; i < _joinedPlayers.Count; i++)
            {
                JoinedPlayer joined = _joinedPlayers[i];
                int side = GameType.IsTeamGameType() ? joined.Team : i % sides.Length;
                Contender contender = AddContender(joined.PlayerIndex, joined.CharacterIndex, joined.Team, lives, lanternCount);
                Ninja ninja = SpawnNinja(contender, _level.SpawnPoints[sides[side][sideCounts[side]++]]);
                if (joined.PlayerType == PlayerType.Local)
                    contender.Player = new LocalPlayer(_context, joined.PlayerIndex) { Ninja = ninja };
                else
                    contender.Player = new AIPlayer(_context, ninja, _aiAptitude);
            }

            CreateHud();
            _context.Timeline.AddEvent(ShowGetReadyMessage, _parameters.Messages.GetReadyDelay);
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

        private void ShowGetReadyMessage()
        {
            ShowMessage(_parameters.Messages.GetReady, ShowStartMessage);
        }

        private void ShowStartMessage()
        {
            _playersEnabled = true;
            ShowMessage(_parameters.Messages.Start, null);
        }

        protected override void OnContenderKilled(Contender victim, Contender killer, ref NinjaStateSnapshot priorState, NinjaKilledEventArgs e)
        {
            _killedThisUpdate.Add(victim);

            if (killer == null || killer == victim)
            {
                victim.Score--;
                ShowOverheadMessage(_parameters.Messages.Suicide, victim.Ninja.Position);
            }
            else if (killer.Team == victim.Team)
            {
                killer.Score--;
                ShowOverheadMessage(_parameters.Messages.TeamKill, killer.Ninja.Position);
            }
            else
            {
                killer.Score++;
                CountKill(killer, ref priorState, e);
            }
        }

        protected override void OnMatchUpdate(float elapsedSeconds)
        {
            if (_matchOver)
            {
                if (_matchOverMenuEnabled)
                    _matchOverMenu.Update(GamePadInputSource.FromPlayerIndex(_initiatingPlayer), elapsedSeconds);
            }
            else
            {
                CheckForWinner();
            }
            _killedThisUpdate.Clear();
            UpdateHud();
        }

        // Sums each team's score (or lives left) into _teamValues.
        private void SumTeamValues()
        {
            Array.Clear(_teamValues, 0, _teamValues.Length);
            Array.Clear(_teamPresent, 0, _teamPresent.Length);
            foreach (Contender contender in _contenders)
            {
                _teamPresent[contender.Team] = true;
                _teamValues[contender.Team] += UsesLives ? contender.Lives : contender.Score;
            }
        }

        private void CheckForWinner()
        {
            SumTeamValues();

            if (UsesLives)
            {
                int teamsLeft = 0, lastTeam = 0;
                for (int team = 0; team < _teamValues.Length; team++)
                {
                    if (_teamValues[team] > 0)
                    {
                        teamsLeft++;
                        lastTeam = team;
                    }
                }

                if (teamsLeft == 1)
                {
                    EndMatch(lastTeam);
                }
                else if (teamsLeft == 0)
                {
                    // The last ninjas all died at once: they fight again with one life each.
                    foreach (Contender contender in _killedThisUpdate)
                    {
                        contender.Lives = 1;
                        QueueRespawn(contender);
                    }
                    StartSuddenDeath();
                }
            }
            else
            {
                int leader = 0, leaderCount = 0, best = int.MinValue;
                for (int team = 0; team < _teamValues.Length; team++)
                {
                    if (!_teamPresent[team])
                        continue;
                    if (_teamValues[team] > best)
                    {
                        best = _teamValues[team];
                        leader = team;
                        leaderCount = 1;
                    }
                    else if (_teamValues[team] == best)
                    {
                        leaderCount++;
                    }
                }

                if (best >= _targetScore)
                {
                    if (leaderCount == 1)
                    {
                        EndMatch(leader);
                    }
                    else
                    {
                        // Tied at the target: the next point wins.
                        _targetScore = best + 1;
                        StartSuddenDeath();
                    }
                }
            }
        }

        private void StartSuddenDeath()
        {
            _suddenDeath = true;
            ShowMessage(_parameters.Multiplayer.SuddenDeathMessage, null);
        }

        private void EndMatch(int winningTeam)
        {
            _matchOver = true;
            _playersEnabled = false;

            int winnerCount = 0, localPlayerCount = 0;
            foreach (Contender contender in _contenders)
            {
                if (contender.Team == winningTeam)
                {
                    winnerCount++;
                    if (!contender.Ninja.IsDead)
                        contender.Ninja.Winner = true;
                }
                if (contender.Player is LocalPlayer)
                    localPlayerCount++;
            }

            bool twoOnTwo = GameType.IsTeamGameType() && winnerCount == GameConstants.MaxPlayersPerTeam
                && _contenders.Count == 2 * GameConstants.MaxPlayersPerTeam;
            foreach (Contender contender in _contenders)
            {
                GameProgressTracker tracker = GetProgressTracker(contender);
                if (tracker == null)
                    continue;
                tracker.OnMultiplayerMatchCompleted(Level, localPlayerCount);
                if (contender.Team == winningTeam)
                {
                    if (!GameType.IsTeamGameType())
                        tracker.OnFreeForAllMatchWon();
                    if (twoOnTwo)
                        tracker.OnTwoOnTwoTeamMatchWon();
                    if (_suddenDeath)
                        tracker.OnSuddenDeathSurvived();
                }
            }
            GameProgressTracker.SaveAll();

            ShowMessage(_parameters.Messages.End, () => ShowWinnerMessage(winningTeam));
        }

        private void ShowWinnerMessage(int winningTeam)
        {
            MatchParameters.FontMessageParameters winner = _parameters.Messages.Winner;
            string name = GameType.IsTeamGameType()
                ? ((Team)winningTeam).ToString().ToUpperInvariant()
                : GetName(_contenders.Find(contender => contender.Team == winningTeam));

            BitmapText text = _scene.Add(winner.Text, SceneDepth.HUD);
            text.Text = string.Format(CultureInfo.InvariantCulture, winner.Text.String, name);
            _winnerMessage = text;
            if (_teamWinTexts != null)
                _teamWinTexts[winningTeam].Visible = true;

            _context.Timeline.AddEvent(ToggleWinnerMessageVisibility, winner.FlashPeriod, true);
            _context.Timeline.AddEvent(ShowMatchOverMenu, winner.Duration);
        }

        private void ShowMatchOverMenu()
        {
            _context.Timeline.CancelEvent(ToggleWinnerMessageVisibility);
            DisposeRenderable(_winnerMessage);
            _winnerMessage = null;
            _matchOverMenu.Show();
            _context.Timeline.AddEvent(EnableMatchOverMenu, _parameters.Messages.MatchOverMenuEnabledDelay);
        }

        private void EnableMatchOverMenu()
        {
            _matchOverMenuEnabled = true;
        }

        private string GetName(Contender contender)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[contender.PlayerIndex];
            if (contender.Player is LocalPlayer && gamer != null && !LaunchParameters.NoGamerTags)
                return gamer.Gamertag;
            return string.Format(CultureInfo.InvariantCulture, _parameters.Hud.PlayerStats.NameText.String, (int)contender.PlayerIndex + 1);
        }

        private Renderable AddHudRenderable(IRenderableTemplate template, Vector2 position)
        {
            Renderable renderable = _scene.Add(template, SceneDepth.HUD);
            renderable.Position = position;
            return renderable;
        }

        private void CreateHud()
        {
            MatchParameters.HudParameters hud = _parameters.Hud;
            MatchParameters.PlayerStatsParameters stats = hud.PlayerStats;
            bool teams = GameType.IsTeamGameType();
            int[] teamSlots = new int[GameConstants.PlayerCount];

            _playerStats.Clear();
            _teamScoreTexts = null;
            _teamWinTexts = null;
            if (teams)
            {
                _teamScoreTexts = new BitmapText[hud.TeamStats.Length];
                _teamWinTexts = new Renderable[hud.TeamStats.Length];
                for (int team = 0; team < hud.TeamStats.Length; team++)
                {
                    MatchParameters.TeamStatsParameters teamStats = hud.TeamStats[team];
                    AddHudRenderable(teamStats.Header, teamStats.Position);
                    _teamScoreTexts[team] = (BitmapText)AddHudRenderable(teamStats.ScoreText, teamStats.Position);
                    _teamWinTexts[team] = AddHudRenderable(teamStats.WinText, teamStats.Position);
                    _teamWinTexts[team].Visible = false;
                    _shownTeamValues[team] = int.MinValue;
                }
                _scene.Add(hud.TeamScoreSeparator, SceneDepth.HUD);
            }

            for (int i = 0; i < _contenders.Count; i++)
            {
                Contender contender = _contenders[i];
                Vector2 position = teams
                    ? hud.TeamStats[contender.Team].Position + hud.TeamStats[contender.Team].PlayerPositions[teamSlots[contender.Team]++]
                    : stats.Positions[_contenders.Count - 1][i];
                PlayerStats playerStats = new PlayerStats { Position = position, ShownValue = int.MinValue };

                ((BitmapText)AddHudRenderable(stats.NameText, position)).Text = GetName(contender);
                AddHudRenderable(_ninjaParameters.Characters[contender.CharacterIndex].Icon, position + stats.CharacterIcon.Offset);
                playerStats.NoLivesIcon = AddHudRenderable(stats.CharacterIcon.NoLivesRemainingIcon, position + stats.CharacterIcon.Offset);
                playerStats.ScoreText = (BitmapText)AddHudRenderable(stats.ScoreText, position);
                if (contender.Player is LocalPlayer)
                    AddHudRenderable(hud.GamePadIcons[(int)contender.PlayerIndex], position);
                _playerStats.Add(playerStats);
            }
            UpdateHud();
        }

        private void UpdateHud()
        {
            MatchParameters.PlayerStatsInventoryParameters inventory = _parameters.Hud.PlayerStats.Inventory;

            for (int i = 0; i < _contenders.Count; i++)
            {
                Contender contender = _contenders[i];
                PlayerStats stats = _playerStats[i];
                int value = UsesLives ? contender.Lives : contender.Score;

                if (value != stats.ShownValue)
                {
                    stats.ShownValue = value;
                    stats.ScoreText.Text = value.ToString(CultureInfo.InvariantCulture);
                }
                stats.NoLivesIcon.Visible = contender.Lives == 0;

                PowerupType? onDemand = contender.Ninja.OnDemandPowerupType;
                if (onDemand != stats.OnDemandPowerup)
                {
                    stats.OnDemandPowerup = onDemand;
                    DisposeRenderable(stats.OnDemandIcon);
                    stats.OnDemandIcon = onDemand.HasValue
                        ? AddHudRenderable(inventory.PowerupIcons[onDemand.Value], stats.Position + inventory.OnDemandPowerupPosition)
                        : null;
                }

                PowerupType? autoActivate = contender.Ninja.AutoActivatePowerupType;
                if (autoActivate != stats.AutoActivatePowerup)
                {
                    stats.AutoActivatePowerup = autoActivate;
                    DisposeRenderable(stats.AutoActivateIcon);
                    stats.AutoActivateIcon = autoActivate.HasValue
                        ? AddHudRenderable(inventory.PowerupIcons[autoActivate.Value], stats.Position + inventory.AutoActivatePowerupPosition)
                        : null;
                }
            }

            if (_teamScoreTexts != null)
            {
                SumTeamValues();
                for (int team = 0; team < _teamScoreTexts.Length; team++)
                {
                    if (_teamValues[team] != _shownTeamValues[team])
                    {
                        _shownTeamValues[team] = _teamValues[team];
                        _teamScoreTexts[team].Text = _teamValues[team].ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        #region Nested Types

        private sealed class JoinedPlayerComparer
        {
            // Team mates side by side, then by player index.
            public int Compare(JoinedPlayer x, JoinedPlayer y)
            {
                int result = x.Team.CompareTo(y.Team);
                return result != 0 ? result : x.PlayerIndex.CompareTo(y.PlayerIndex);
            }
        }

        private struct JoinedPlayer
        {
            public PlayerIndex PlayerIndex;
            public int CharacterIndex;
            public int Team;
            public PlayerType PlayerType;
        }

        private sealed class PlayerStats
        {
            public Vector2 Position;
            public BitmapText ScoreText;
            public Renderable NoLivesIcon;
            public Renderable OnDemandIcon;
            public Renderable AutoActivateIcon;
            public PowerupType? OnDemandPowerup;
            public PowerupType? AutoActivatePowerup;
            public int ShownValue;
        }
        #endregion
    }
}

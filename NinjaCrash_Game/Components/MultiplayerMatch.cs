/*
 * A versus match, built on Match. NCGame queues players with AddPlayer before loading; OnBegin
 * sorts them by team then pad, spawns each at its side's start points, and creates local or AI
 * players and the HUD. A kill of an opponent scores for the killer; suicides and team kills cost a
 * point. Each update CheckForWinner compares the top two team totals (lives in lives-based game
 * types, scores otherwise) and ends the match or starts sudden death. Once over, a winner message
 * shows and then the host pad drives the match-over menu.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Game.Gui;
using NinjaCrash.Video;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using NinjaCrash.Game.GameEntities;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class MultiplayerMatch : Match
    {
        private void pauseMenu_SelectionCancelled(Menu sender, EventArgs e) { Resume(); }
        private void DisposeRenderable(Renderable renderable) { if (renderable != null) { renderable.Dispose(); } }
        public int TargetScore { get { return _targetScore; } }

        protected override void Pause(PlayerIndex playerIndex)
        {
            // The host gets the host pause menu and other pads the guest menu.
            _pauseMenu = playerIndex == _initiatingPlayer ? _hostPauseMenu : _guestPauseMenu;
            base.Pause(playerIndex);
        }

        public void AddPlayer(PlayerIndex playerIndex, int characterIndex, PlayerType playerType)
        {
            // In free-for-all every player is its own team, numbered by pad.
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

        private readonly List<JoinedPlayer> _joinedPlayers = new();
        /// <summary>
        /// Victims of the current update. Sudden death gives them one more life when they were the
        /// last to die.
        /// </summary>
        private readonly List<Contender> _killedThisUpdate = new();
        private readonly List<PlayerStats> _playerStats = new();
        /// <summary>
        /// Restored into _targetScore on each Begin, since sudden death raises it.
        /// </summary>
        private readonly int _initialTargetScore;
        private readonly float _aiAptitude;
        private int _targetScore;
        private Menu _hostPauseMenu, _guestPauseMenu, _matchOverMenu;
        private Renderable _winnerMessage;
        private BitmapText[] _teamScoreTexts;
        private bool _matchOver, _matchOverMenuEnabled, _suddenDeath;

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

        /// <summary>
        /// Lives-based when the game type starts with a positive life count.
        /// </summary>
        private bool UsesLives => _parameters.StartingLifeCount[(int)GameType] > 0;

        protected override bool CanPause => !_matchOver;

        /// <summary>
        /// Sums lives, or scores, over one team's contenders.
        /// </summary>
        private int TeamValue(int team) => _contenders.Where(c => c.Team == team).Sum(c => UsesLives ? c.Lives : c.Score);

        protected override void OnBegin()
        {
            var multiplayer = _parameters.Multiplayer;
            _hostPauseMenu = CreateMenu(multiplayer.HostPauseMenu);
            _hostPauseMenu.SelectionCancelled += pauseMenu_SelectionCancelled;
            _guestPauseMenu = CreateMenu(multiplayer.GuestPauseMenu);
            _guestPauseMenu.SelectionCancelled += pauseMenu_SelectionCancelled;
            _matchOverMenu = CreateMenu(multiplayer.MatchOverMenu);
            _targetScore = _initialTargetScore;
            _matchOver = _matchOverMenuEnabled = _suddenDeath = false;

            var start = _level.Multiplayer;
            // Two start points per side: side 0 for Ninja, side 1 for Undead.
            int[][] sides =
            {
                new[] { start.NinjaStartPoint1Index, start.NinjaStartPoint2Index },
                new[] { start.UndeadStartPoint1Index, start.UndeadStartPoint2Index }
            };
            var sideCounts = new int[2];
            // Sorting fixes spawn order and HUD order: team first, then pad.
            _joinedPlayers.Sort(new JoinedPlayerComparer().Compare);
            for (int i = 0; i < _joinedPlayers.Count; i++)
            {
                var joined = _joinedPlayers[i];
                // Team games use the team as the side. Free-for-all alternates sides. For example,
                // four players take side 0 point 0, side 1 point 0, side 0 point 1, side 1 point
                // 1.
                int side = GameType.IsTeamGameType() ? joined.Team : i % 2;
                var contender = AddContender(joined.PlayerIndex, joined.CharacterIndex, joined.Team,
                    _parameters.StartingLifeCount[(int)GameType], multiplayer.GameTypes[GameType].LanternCount);
                var ninja = SpawnNinja(contender, _level.SpawnPoints[sides[side][sideCounts[side]++]]);
                // Local players are handed the ninja here; AI players get it through their
                // constructor.
                contender.Player = joined.PlayerType == PlayerType.Local
                    ? new LocalPlayer(_context, joined.PlayerIndex) { Ninja = ninja }
                    : new AIPlayer(_context, ninja, _aiAptitude);
            }
            CreateHud();
            _context.Timeline.AddEvent(() => ShowMessage(_parameters.Messages.GetReady, () =>
            {
                _playersEnabled = true;
                ShowMessage(_parameters.Messages.Start, null);
            }), _parameters.Messages.GetReadyDelay);
        }

        protected override void OnContenderKilled(Contender victim, Contender killer, ref NinjaStateSnapshot priorState, NinjaKilledEventArgs e)
        {
            _killedThisUpdate.Add(victim);
            // Only killing a player of another team scores.
            if (killer != null && killer != victim && killer.Team != victim.Team)
            {
                killer.Score++;
                CountKill(killer, ref priorState, e);
            }
            else
            {
                // With no killer the victim loses the point (a suicide); otherwise the team-killer
                // does.
                var loser = killer ?? victim;
                loser.Score--;
                ShowOverheadMessage(loser == victim ? _parameters.Messages.Suicide : _parameters.Messages.TeamKill, loser.Ninja.Position);
            }
        }

        protected override void OnMatchUpdate(float elapsedSeconds)
        {
            if (!_matchOver)
                CheckForWinner();
            else if (_matchOverMenuEnabled)
                _matchOverMenu.Update(GamePadInputSource.FromPlayerIndex(_initiatingPlayer), elapsedSeconds);
            // Cleared after the winner check that uses it.
            _killedThisUpdate.Clear();
            UpdateHud();
        }

        // Sudden death when the last ninjas die at once (one more life each) or leaders tie.
        private void CheckForWinner()
        {
            // Teams are sorted by value, highest first.
            var teams = _contenders.Select(c => c.Team).Distinct().OrderByDescending(TeamValue).ToList();
            int best = TeamValue(teams[0]), second = teams.Count > 1 ? TeamValue(teams[1]) : 0;
            // Lives: the leader wins with lives left while the runner-up has none. Score: the
            // leader wins at or past the target while strictly ahead. For example, with target 10,
            // 10 against 9 wins, but 10 against 10 goes to sudden death.
            if (UsesLives ? best > 0 && second == 0 : best >= _targetScore && second < best)
                EndMatch(teams[0]);
            else if (UsesLives ? best == 0 : best >= _targetScore)
            {
                // The next point decides a tied score match. For example, a tie at 10 sets the
                // target to 11.
                _targetScore = best + 1;
                // With lives, everyone out at once means the players killed this update each get
                // one life back and respawn.
                if (UsesLives)
                    _killedThisUpdate.ForEach(c =>
                    {
                        c.Lives = 1;
                        QueueRespawn(c);
                    });
                _suddenDeath = true;
                ShowMessage(_parameters.Multiplayer.SuddenDeathMessage, null);
            }
        }

        private void EndMatch(int winningTeam)
        {
            _matchOver = true;
            _playersEnabled = false;
            bool teams = GameType.IsTeamGameType();
            var winners = _contenders.Where(c => c.Team == winningTeam).ToList();
            // Only surviving winners are flagged; |= keeps a flag already set.
            winners.ForEach(c => c.Ninja.Winner |= !c.Ninja.IsDead);
            foreach (var contender in _contenders)
            {
                var tracker = GetProgressTracker(contender);
                tracker?.OnMultiplayerMatchCompleted(Level, _contenders.Count(c => c.Player is LocalPlayer));
                // Every contender's tracker records the match; only winners go on.
                if (tracker == null || contender.Team != winningTeam)
                    continue;
                // Team wins count as two-on-two only when the winning team is full and the match
                // holds two full teams.
                if (!teams)
                    tracker.OnFreeForAllMatchWon();
                else if (winners.Count == GameConstants.MaxPlayersPerTeam && _contenders.Count == 2 * GameConstants.MaxPlayersPerTeam)
                    tracker.OnTwoOnTwoTeamMatchWon();
                if (_suddenDeath)
                    tracker.OnSuddenDeathSurvived();
            }
            // Progress is saved before the announcement starts.
            GameProgressTracker.SaveAll();
            ShowMessage(_parameters.Messages.End, () =>
            {
                var winner = _parameters.Messages.Winner;
                var text = _scene.Add(winner.Text, SceneDepth.HUD);
                // Fills the winner text with the team name in upper case, or with the winning
                // player's name.
                text.Text = string.Format(winner.Text.String,
                    teams ? ((Team)winningTeam).ToString().ToUpperInvariant() : GetName(winners[0]));
                _winnerMessage = text;
                if (teams)
                    AddHudRenderable(_parameters.Hud.TeamStats[winningTeam].WinText, _parameters.Hud.TeamStats[winningTeam].Position);
                // The winner text blinks until Duration ends.
                _context.Timeline.AddEvent(ToggleWinnerMessageVisibility, winner.FlashPeriod, true);
                // The match-over menu appears when the winner message goes, but takes input only
                // after MatchOverMenuEnabledDelay.
                _context.Timeline.AddEvent(() =>
                {
                    _context.Timeline.CancelEvent(ToggleWinnerMessageVisibility);
                    DisposeRenderable(_winnerMessage);
                    _matchOverMenu.Show();
                    _context.Timeline.AddEvent(() => _matchOverMenuEnabled = true, _parameters.Messages.MatchOverMenuEnabledDelay);
                }, winner.Duration);
            });
        }

        private string GetName(Contender contender)
        {
            var gamer = Gamer.SignedInGamers[contender.PlayerIndex];
            // A signed-in local player shows a gamertag unless launch parameters turn that off.
            // Otherwise the name is the formatted pad number, counted from 1.
            return contender.Player is LocalPlayer && gamer != null && !LaunchParameters.NoGamerTags ? gamer.Gamertag : string.Format(_parameters.Hud.PlayerStats.NameText.String, (int)contender.PlayerIndex + 1);
        }

        private void CreateHud()
        {
            var hud = _parameters.Hud;
            var stats = hud.PlayerStats;
            bool teams = GameType.IsTeamGameType();
            // The next free HUD slot per team.
            int[] teamSlots = new int[GameConstants.PlayerCount];
            _playerStats.Clear();
            _teamScoreTexts = teams ? Array.ConvertAll(hud.TeamStats, t =>
            {
                AddHudRenderable(t.Header, t.Position);
                return (BitmapText)AddHudRenderable(t.ScoreText, t.Position);
            }) : new BitmapText[0];
            if (teams)
                _scene.Add(hud.TeamScoreSeparator, SceneDepth.HUD);
            for (int i = 0; i < _contenders.Count; i++)
            {
                var contender = _contenders[i];
                // Team games place players inside their team's panel; free-for-all uses the layout
                // for the current player count.
                Vector2 position = teams
                    ? hud.TeamStats[contender.Team].Position + hud.TeamStats[contender.Team].PlayerPositions[teamSlots[contender.Team]++]
                    : stats.Positions[_contenders.Count - 1][i];
                ((BitmapText)AddHudRenderable(stats.NameText, position)).Text = GetName(contender);
                AddHudRenderable(_ninjaParameters.Characters[contender.CharacterIndex].Icon, position + stats.CharacterIcon.Offset);
                _playerStats.Add(new PlayerStats
                {
                    NoLivesIcon = AddHudRenderable(stats.CharacterIcon.NoLivesRemainingIcon, position + stats.CharacterIcon.Offset),
                    ScoreText = (BitmapText)AddHudRenderable(stats.ScoreText, position)
                });
                if (contender.Player is LocalPlayer)
                    AddHudRenderable(hud.GamePadIcons[(int)contender.PlayerIndex], position);
            }
            UpdateHud();
        }

        private void UpdateHud()
        {
            var inventory = _parameters.Hud.PlayerStats.Inventory;
            for (int i = 0; i < _contenders.Count; i++)
            {
                var contender = _contenders[i];
                var stats = _playerStats[i];
                stats.ScoreText.Text = (UsesLives ? contender.Lives : contender.Score).ToString();
                stats.NoLivesIcon.Visible = contender.Lives == 0;
                PowerupType?[] powerups = { contender.Ninja.OnDemandPowerupType, contender.Ninja.AutoActivatePowerupType };
                for (int slot = 0; slot < 2; slot++)
                    if (powerups[slot] != stats.Powerups[slot])
                    {
                        stats.Powerups[slot] = powerups[slot];
                        DisposeRenderable(stats.PowerupIcons[slot]);
                        // Powerup icons are placed relative to the score text, and replaced only
                        // when the slot's powerup changes.
                        stats.PowerupIcons[slot] = powerups[slot].HasValue ? AddHudRenderable(inventory.PowerupIcons[powerups[slot].Value],
                            stats.ScoreText.Position + (slot == 0 ? inventory.OnDemandPowerupPosition : inventory.AutoActivatePowerupPosition)) : null;
                    }
            }
            // Team totals show only in team games; the array is empty otherwise.
            for (int team = 0; team < _teamScoreTexts.Length; team++)
                _teamScoreTexts[team].Text = TeamValue(team).ToString();
        }

        #region Nested Types

        private sealed class JoinedPlayerComparer
        {
            public int Compare(JoinedPlayer x, JoinedPlayer y)
            {
                // Sorts by team, then by pad.
                return x.Team != y.Team ? x.Team - y.Team : x.PlayerIndex - y.PlayerIndex;
            }
        }

        private struct JoinedPlayer
        {
            public PlayerIndex PlayerIndex;
            public int CharacterIndex, Team;
            public PlayerType PlayerType;
        }

        private sealed class PlayerStats
        {
            public BitmapText ScoreText;
            public Renderable NoLivesIcon;
            public Renderable[] PowerupIcons = new Renderable[2];
            public PowerupType?[] Powerups = new PowerupType?[2];
        }
        #endregion
    }
}

using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Business;
using NinjaCrash.Game.Gui;
using NinjaCrash.Helpers;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;
using NinjaCrash.Video.Text;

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

        #region Nested Types

        private sealed class JoinedPlayerComparer
        {
        }
        #endregion
    }
}

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Business;
using NinjaCrash.Circus;
using NinjaCrash.Circus.States;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Game.Gui;
using NinjaCrash.Helpers;
using NinjaCrash.Templates.Game;
using NinjaCrash.Templates.Graphics;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;
using NinjaCrash.Video.Text;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class CampaignMatch : Match
    {
        public int DifficultyLevel { get { return _context.CampaignDifficultyLevel; } }

        private void pauseMenu_SelectionCancelled(Menu sender, EventArgs e) { Resume(); }

        public PlayerIndex Contender1PlayerIndex { get { return _initiatingPlayer; } }

        private void DisposeEnemyCounter()
        {
            _enemyCountDownBackDrop.Dispose();
            _enemyCountDownBackDrop = null;
            _enemyCountDownCounter.Dispose();
            _enemyCountDownCounter = null;
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        #region Nested Types

        private sealed partial class SkinLoader : IDisposable
        {
            private SkinLoader()
            {
                _content = null;
                _skinTemplate = null;
                _preLoaded = true;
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
        #endregion
    }
}

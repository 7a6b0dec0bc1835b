using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NinjaCrash.Business;
using NinjaCrash.Circus;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Graphics;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class CampaignEnding : Cutscene
    {
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            _creditsScene.Draw();
        }

        protected override void UnloadContent() { _unloaded = true; }

        #region Anonymous Methods

        private void StopCreditMessages() { StopCreditMessage(0); StopCreditMessage(1); }
        #endregion

    }
}

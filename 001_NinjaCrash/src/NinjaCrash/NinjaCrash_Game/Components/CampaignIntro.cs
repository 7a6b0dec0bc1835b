using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NinjaCrash.Business;
using NinjaCrash.Circus;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;

namespace NinjaCrash.Game.Components
{
    internal sealed class CampaignIntro : Cutscene
    {
        public CampaignIntro(Microsoft.Xna.Framework.Game game, PlayerIndex playerIndex)
            : base(game, "parameters/cutscenes/campaignintro", playerIndex) { }
    }
}

/*
 * Campaign mid-point cutscene; all of its content and timing come from its parameter asset through
 * Cutscene.
 */
using Microsoft.Xna.Framework;

namespace NinjaCrash.Game.Components
{
    internal sealed class CampaignMidPoint : Cutscene
    {
        public CampaignMidPoint(Microsoft.Xna.Framework.Game game, PlayerIndex playerIndex)
            : base(game, "parameters/cutscenes/campaignmidpoint", playerIndex) { }
    }
}

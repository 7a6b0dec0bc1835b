using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NinjaCrash.Circus;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal sealed class CampaignIntro : Cutscene
    {
        public CampaignIntro(Microsoft.Xna.Framework.Game game, PlayerIndex playerIndex)
            : base(game, "parameters/cutscenes/campaignintro", playerIndex) { }

        private Renderable _cheese;
        private Renderable _altar;
        private Renderable _brokenAltar;
        private Renderable _cheddarmancer;
        private Renderable _sensei;
        private Renderable _speechBubble;

        // The sensei runs in and points at the cheese on its altar, the Cheddarmancer appears, breaks the altar and
        // runs off with the cheese, the sensei speaks, and the ninjas drop in, land and run after him.
        protected override void LoadContent()
        {
            base.LoadContent();
            var parameters = (CampaignIntroParameters)Parameters;
            _altar = Scene.Add(parameters.Altar, SceneDepth.Platforms);
            _brokenAltar = Scene.Add(parameters.BrokenAltar, SceneDepth.Platforms);
            _brokenAltar.Visible = false;
            _cheese = Scene.Add(parameters.Cheese, SceneDepth.Effects);
            _cheddarmancer = Scene.Add(parameters.CheddarMancerSprite, SceneDepth.Ninjas);
            _cheddarmancer.Visible = false;
            _sensei = Scene.Add(parameters.SenseiSprite, SceneDepth.Ninjas);
            SetMotion(_sensei, parameters.SenseiRunVelocity);
            _speechBubble = Scene.Add(parameters.SenseiSpeechBubble, SceneDepth.Effects);
            _speechBubble.Visible = false;

            Timeline.AddEvent(() =>
            {
                StopMotion(_sensei);
                Play(_sensei, parameters.SenseiPointAnimation, true);
            }, parameters.SenseiStopTime);
            Timeline.AddEvent(() =>
            {
                _cheddarmancer.Visible = true;
                _altar.Visible = false;
                _brokenAltar.Visible = true;
                PlaySound(parameters.CheddarMancerAppearSoundEffect);
            }, parameters.CheddarMancerAppearTime);
            Timeline.AddEvent(() =>
            {
                Play(_cheddarmancer, parameters.CheddarMancerRunAnimation, true);
                SetMotion(_cheddarmancer, parameters.CheddarMancerRunVelocity);
                SetMotion(_cheese, parameters.CheddarMancerRunVelocity);
                PlaySound(parameters.CheddarMancerRunSoundEffect);
            }, parameters.CheddarMancerRunTime);
            Timeline.AddEvent(() =>
            {
                _speechBubble.Visible = true;
                PlaySound(parameters.SenseiSpeechSoundEffect);
            }, parameters.SenseiSpeechTime);
            Timeline.AddEvent(() =>
            {
                _speechBubble.Visible = false;
                Play(_sensei, parameters.SenseiStandAnimation, true);
            }, parameters.SenseiStandTime);

            foreach (CampaignIntroParameters.NinjaParameters ninjaParameters in parameters.Ninjas)
            {
                CampaignIntroParameters.NinjaParameters n = ninjaParameters;
                Renderable ninja = Scene.Add(n.Sprite, SceneDepth.Ninjas);
                ninja.Visible = false;
                Timeline.AddEvent(() =>
                {
                    ninja.Visible = true;
                    ninja.Color = new Vector4(1f, 1f, 1f, 0f);
                    SetMotion(ninja, n.DropVelocity, n.OpacityDerivative);
                }, n.SpawnTime);
                Timeline.AddEvent(() =>
                {
                    ninja.Color = Vector4.One;
                    StopMotion(ninja);
                    Play(ninja, n.LandAnimation, n.LoopLandAnimation);
                    PlaySound(n.LandSoundEffect);
                }, n.LandTime);
                Timeline.AddEvent(() =>
                {
                    Play(ninja, n.RunAnimation, true);
                    SetMotion(ninja, n.RunVelocity);
                    PlaySound(n.RunSoundEffect);
                }, n.RunTime);
            }
        }
    }
}

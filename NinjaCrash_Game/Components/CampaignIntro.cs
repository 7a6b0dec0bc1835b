/*
 * Opening campaign cutscene. LoadContent places the altar, a hidden broken altar, the cheese, the
 * sensei, a hidden Cheddarmancer and a hidden speech bubble. It then schedules on the Cutscene
 * timeline the sensei running in and pointing, the altar swap as the Cheddarmancer appears, his
 * run carrying the cheese, the sensei's speech, and each listed ninja dropping in and running. All
 * movement uses the base class's SetMotion, DropIn and Run helpers.
 */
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

        protected override void LoadContent()
        {
            base.LoadContent();
            var parameters = (CampaignIntroParameters)_parameters;
            var altar = _scene.Add(parameters.Altar, SceneDepth.Platforms);
            var brokenAltar = _scene.Add(parameters.BrokenAltar, SceneDepth.Platforms);
            var cheese = _scene.Add(parameters.Cheese, SceneDepth.Effects);
            var cheddarmancer = _scene.Add(parameters.CheddarMancerSprite, SceneDepth.Ninjas);
            var sensei = _scene.Add(parameters.SenseiSprite, SceneDepth.Ninjas);
            var speechBubble = _scene.Add(parameters.SenseiSpeechBubble, SceneDepth.Effects);
            // These stay hidden until their scheduled events show them.
            brokenAltar.Visible = cheddarmancer.Visible = speechBubble.Visible = false;
            // The sensei runs from the first frame until SenseiStopTime.
            SetMotion(sensei, parameters.SenseiRunVelocity, 0f);
            _timeline.AddEvent(() =>
            {
                StopMotion(sensei);
                Play(sensei, parameters.SenseiPointAnimation, true);
            }, parameters.SenseiStopTime);
            _timeline.AddEvent(() =>
            {
                // The broken altar replaces the whole one as the Cheddarmancer appears.
                cheddarmancer.Visible = brokenAltar.Visible = true;
                altar.Visible = false;
                _audio.Play(parameters.CheddarMancerAppearSoundEffect);
            }, parameters.CheddarMancerAppearTime);
            _timeline.AddEvent(() =>
            {
                Run(cheddarmancer, parameters.CheddarMancerRunAnimation, parameters.CheddarMancerRunVelocity, parameters.CheddarMancerRunSoundEffect);
                // The cheese gets the runner's velocity, so the two travel together.
                SetMotion(cheese, parameters.CheddarMancerRunVelocity, 0f);
            }, parameters.CheddarMancerRunTime);
            _timeline.AddEvent(() =>
            {
                speechBubble.Visible = true;
                _audio.Play(parameters.SenseiSpeechSoundEffect);
            }, parameters.SenseiSpeechTime);
            _timeline.AddEvent(() =>
            {
                speechBubble.Visible = false;
                Play(sensei, parameters.SenseiStandAnimation, true);
            }, parameters.SenseiStandTime);
            // Each ninja's own template and renderable are captured per iteration for its
            // scheduled run.
            foreach (var n in parameters.Ninjas)
            {
                var ninja = _scene.Add(n.Sprite, SceneDepth.Ninjas);
                DropIn(ninja, n.SpawnTime, n.DropVelocity, n.OpacityDerivative, n.LandTime, n.LandAnimation, n.LoopLandAnimation, n.LandSoundEffect);
                _timeline.AddEvent(() => Run(ninja, n.RunAnimation, n.RunVelocity, n.RunSoundEffect), n.RunTime);
            }
        }
    }
}

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NinjaCrash.Circus;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.Video;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class CampaignEnding : Cutscene
    {
        private Scene _creditsScene;
        private bool _unloaded;
        private readonly List<Renderable>[] _creditMessages = { new List<Renderable>(), new List<Renderable>() };
        private readonly List<Renderable> _slidingRenderables = new List<Renderable>();
        private Renderable _cheese;
        private Vector2 _cheeseOrbitOffset;
        private bool _cheeseOrbiting;
        private float _cheeseOrbitTime;

        public CampaignEnding(Microsoft.Xna.Framework.Game game, PlayerIndex playerIndex)
            : base(game, "parameters/cutscenes/campaignending", playerIndex) { }

        // The cheese back on its altar, the celebration and its messages sliding away, the credits entering,
        // waiting and leaving one entry after another, then a pirate drops in, knocks the altar over and
        // runs off with the cheese: to be continued.
        protected override void LoadContent()
        {
            base.LoadContent();
            _creditsScene = new Scene(GraphicsDevice, Content);
            var parameters = (CampaignEndingParameters)Parameters;

            Renderable altar = Scene.Add(parameters.Altar.Altar, SceneDepth.Platforms);
            _cheese = Scene.Add(parameters.Altar.Cheese, SceneDepth.Effects);

            foreach (IRenderableTemplate template in parameters.Celebration.Renderables)
                _slidingRenderables.Add(Scene.Add(template, SceneDepth.Foreground));
            AddMessage(parameters.Celebration.Congratulations, true);
            AddMessage(parameters.Celebration.RetrievedCheese, true);
            AddMessage(parameters.Celebration.AMelbeLiaGame, true);
            Timeline.AddEvent(() =>
            {
                foreach (Renderable renderable in _slidingRenderables)
                    SetMotion(renderable, parameters.Celebration.SlideSpeed);
            }, parameters.Celebration.SlideStartTime);
            Timeline.AddEvent(() =>
            {
                foreach (Renderable renderable in _slidingRenderables)
                    StopMotion(renderable);
            }, parameters.Celebration.SlideEndTime);

            CampaignEndingParameters.CreditsParameters credits = parameters.Credits;
            float entryTime = credits.StartTime;
            foreach (CampaignEndingParameters.CreditsParameters.EntryTemplate entry in credits.Entries)
            {
                CampaignEndingParameters.CreditsParameters.EntryTemplate e = entry;
                Timeline.AddEvent(() =>
                {
                    StartCreditMessage(0, e.Headings);
                    StartCreditMessage(1, e.Details);
                }, entryTime);
                Timeline.AddEvent(StopCreditMessages, entryTime + credits.EnterDuration + credits.WaitDuration + credits.ExitDuration);
                entryTime += credits.EnterDuration + credits.WaitDuration + credits.ExitDuration + credits.DelayToNext;
            }

            CampaignEndingParameters.PirateAttackParameters pirateAttack = parameters.PirateAttack;
            Renderable pirate = Scene.Add(pirateAttack.PirateSprite, SceneDepth.Ninjas);
            pirate.Visible = false;
            Timeline.AddEvent(() =>
            {
                pirate.Visible = true;
                pirate.Color = new Vector4(1f, 1f, 1f, 0f);
                SetMotion(pirate, pirateAttack.DropVelocity, pirateAttack.OpacityDerivative);
            }, pirateAttack.SpawnTime);
            Timeline.AddEvent(() =>
            {
                pirate.Color = Vector4.One;
                StopMotion(pirate);
                Play(pirate, pirateAttack.LandAnimationName, pirateAttack.LoopLandAnimation);
                PlaySound(pirateAttack.LandSoundEffect);
            }, pirateAttack.LandTime);
            Timeline.AddEvent(() =>
            {
                Play(pirate, pirateAttack.AttackAnimationName, false);
                PlaySound(pirateAttack.AttackSoundEffect);
            }, pirateAttack.AttackTime);
            Timeline.AddEvent(() =>
            {
                Play(altar, pirateAttack.AltarFallAnimationName, false);
                _cheeseOrbitOffset = parameters.Altar.Cheese.Position + _cheese.Position - pirateAttack.CheeseOrbitCenter;
                _cheeseOrbiting = true;
            }, pirateAttack.AltarFallTime);
            Timeline.AddEvent(() => Play(pirate, pirateAttack.StandAnimationName, true), pirateAttack.StandTime);
            Timeline.AddEvent(() => PlaySound(pirateAttack.AltarCrashSoundEffect), pirateAttack.AltarCrashTime);
            Timeline.AddEvent(() =>
            {
                Play(pirate, pirateAttack.RunAnimationName, true);
                SetMotion(pirate, pirateAttack.RunVelocity);
                PlaySound(pirateAttack.RunSoundEffect);
            }, pirateAttack.RunTime);
            Timeline.AddEvent(() =>
            {
                _cheeseOrbiting = false;
                _cheese.Visible = false;
                Play(pirate, pirateAttack.RunWithCheeseAnimationName, true);
            }, pirateAttack.CheesePickupTime);
            AddMessage(pirateAttack.ToBeContinued, false);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (IsDisposed || _unloaded)
                return;
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (_cheeseOrbiting)
            {
                var parameters = (CampaignEndingParameters)Parameters;
                _cheeseOrbitTime += elapsedSeconds;
                _cheese.Position = parameters.PirateAttack.CheeseOrbitCenter - parameters.Altar.Cheese.Position
                    + Vector2.Transform(_cheeseOrbitOffset, Matrix.CreateRotationZ(parameters.PirateAttack.CheeseOrbitRotation * _cheeseOrbitTime));
            }
            _creditsScene.Update(elapsedSeconds);
        }

        private void AddMessage(CampaignEndingParameters.MessageParameters message, bool slides)
        {
            Renderable renderable = Scene.Add(message.Renderable, SceneDepth.HUD);
            renderable.Visible = false;
            if (slides)
                _slidingRenderables.Add(renderable);
            Timeline.AddEvent(() => renderable.Visible = true, message.AppearTime);
        }

        // Index 0 holds the headings, 1 the details: they slide from their start to their end position while
        // fading in, wait, then fade out.
        private void StartCreditMessage(int index, CampaignEndingParameters.CreditsParameters.EntryTemplate.ContentTemplate content)
        {
            StopCreditMessage(index);
            var credits = ((CampaignEndingParameters)Parameters).Credits;
            Vector2 velocity = credits.EnterDuration > 0f ? (content.EndPosition - content.StartPosition) / credits.EnterDuration : Vector2.Zero;
            foreach (IRenderableTemplate template in content.Renderables)
            {
                Renderable renderable = _creditsScene.Add(template, SceneDepth.HUD);
                renderable.Position = credits.EnterDuration > 0f ? content.StartPosition : content.EndPosition;
                renderable.Color = new Vector4(1f, 1f, 1f, credits.EnterDuration > 0f ? 0f : 1f);
                _creditMessages[index].Add(renderable);
                SetMotion(renderable, velocity, credits.EnterDuration > 0f ? 1f / credits.EnterDuration : 0f);
            }
            List<Renderable> renderables = _creditMessages[index];
            Timeline.AddEvent(() =>
            {
                foreach (Renderable renderable in renderables)
                {
                    renderable.Position = content.EndPosition;
                    StopMotion(renderable);
                }
            }, credits.EnterDuration);
            Timeline.AddEvent(() =>
            {
                foreach (Renderable renderable in renderables)
                    SetMotion(renderable, Vector2.Zero, credits.ExitDuration > 0f ? -1f / credits.ExitDuration : -1000f);
            }, credits.EnterDuration + credits.WaitDuration);
        }

        private void StopCreditMessage(int index)
        {
            if (_unloaded)
                return;
            foreach (Renderable renderable in _creditMessages[index])
            {
                StopMotion(renderable);
                renderable.Dispose();
            }
            _creditMessages[index] = new List<Renderable>();
        }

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

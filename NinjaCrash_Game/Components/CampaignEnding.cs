/*
 * Final campaign cutscene, built on Cutscene. LoadContent schedules three things on the base
 * timeline. First a celebration, where the scene pieces and three messages slide together. Then a
 * run of credit entries drawn in a second scene. Then a pirate attack: the altar falls, the cheese
 * circles, and the pirate runs off with it. Credits use two slots, headings and details; each
 * entry replaces the previous entry's renderables, which fade and slide in, wait and fade out.
 * Update moves the orbiting cheese and updates the credits scene, and Draw renders the credits
 * over the base scene.
 */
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
        /// <summary>
        /// A separate scene, so credits are drawn after the base scene, over it. This class updates
        /// and draws it itself.
        /// </summary>
        private Scene _creditsScene;
        private bool _unloaded;
        /// <summary>
        /// One list per slot (0 headings, 1 details). StopCreditMessage replaces a list rather than
        /// clearing it.
        /// </summary>
        private readonly List<Renderable>[] _creditMessages = { new List<Renderable>(), new List<Renderable>() };
        /// <summary>
        /// Everything moved together during the celebration, including the messages added with
        /// slides set.
        /// </summary>
        private readonly List<Renderable> _slidingRenderables = new List<Renderable>();
        private Renderable _cheese;
        /// <summary>
        /// Seconds since the cheese began to orbit, or null while it is not orbiting.
        /// </summary>
        private float? _cheeseOrbitTime;

        public CampaignEnding(Microsoft.Xna.Framework.Game game, PlayerIndex playerIndex)
            : base(game, "parameters/cutscenes/campaignending", playerIndex) { }

        protected override void LoadContent()
        {
            base.LoadContent();
            _creditsScene = new Scene(GraphicsDevice, _content);
            var parameters = (CampaignEndingParameters)_parameters;
            var celebration = parameters.Celebration;
            var credits = parameters.Credits;
            var pirateAttack = parameters.PirateAttack;
            var altar = _scene.Add(parameters.Altar.Altar, SceneDepth.Platforms);
            _cheese = _scene.Add(parameters.Altar.Cheese, SceneDepth.Effects);
            foreach (var template in celebration.Renderables)
                _slidingRenderables.Add(_scene.Add(template, SceneDepth.Foreground));
            AddMessage(celebration.Congratulations, true);
            AddMessage(celebration.RetrievedCheese, true);
            AddMessage(celebration.AMelbeLiaGame, true);
            // An opacity derivative of 0 moves the pieces without changing their alpha.
            _timeline.AddEvent(() => _slidingRenderables.ForEach(renderable => SetMotion(renderable, celebration.SlideSpeed, 0f)), celebration.SlideStartTime);
            _timeline.AddEvent(() => _slidingRenderables.ForEach(StopMotion), celebration.SlideEndTime);

            // For example, enter 1, wait 3, exit 1 and delay 0.5 give each entry 5 s on screen,
            // with entries starting at StartTime, +5.5, +11 and so on.
            float entryTime = credits.StartTime, duration = credits.EnterDuration + credits.WaitDuration + credits.ExitDuration;
            foreach (var entry in credits.Entries)
            {
                _timeline.AddEvent(() =>
                {
                    // Both slots of an entry start together and share the same enter, wait and
                    // exit timing.
                    StartCreditMessage(0, entry.Headings);
                    StartCreditMessage(1, entry.Details);
                }, entryTime);
                // Clears both slots when the entry's exit fade ends.
                _timeline.AddEvent(StopCreditMessages, entryTime + duration);
                entryTime += duration + credits.DelayToNext;
            }

            var pirate = _scene.Add(pirateAttack.PirateSprite, SceneDepth.Ninjas);
            // The pirate drops in fading from transparent, then plays its land animation and
            // sound.
            DropIn(pirate, pirateAttack.SpawnTime, pirateAttack.DropVelocity, pirateAttack.OpacityDerivative, pirateAttack.LandTime,
                pirateAttack.LandAnimationName, pirateAttack.LoopLandAnimation, pirateAttack.LandSoundEffect);
            _timeline.AddEvent(() =>
            {
                Play(pirate, pirateAttack.AttackAnimationName, false);
                _audio.Play(pirateAttack.AttackSoundEffect);
            }, pirateAttack.AttackTime);
            _timeline.AddEvent(() =>
            {
                Play(altar, pirateAttack.AltarFallAnimationName, false);
                // The cheese starts its orbit from time 0 as the altar falls.
                _cheeseOrbitTime = 0f;
            }, pirateAttack.AltarFallTime);
            _timeline.AddEvent(() => Play(pirate, pirateAttack.StandAnimationName, true), pirateAttack.StandTime);
            _timeline.AddEvent(() => _audio.Play(pirateAttack.AltarCrashSoundEffect), pirateAttack.AltarCrashTime);
            _timeline.AddEvent(() => Run(pirate, pirateAttack.RunAnimationName, pirateAttack.RunVelocity, pirateAttack.RunSoundEffect), pirateAttack.RunTime);
            _timeline.AddEvent(() =>
            {
                // The orbit stops and the cheese is hidden as the pirate takes it.
                _cheeseOrbitTime = null;
                _cheese.Visible = false;
                Play(pirate, pirateAttack.RunWithCheeseAnimationName, true);
            }, pirateAttack.CheesePickupTime);
            // The closing message appears in place and does not slide.
            AddMessage(pirateAttack.ToBeContinued, false);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // base.Update can end the cutscene, so nothing here runs once the component is
            // disposed or its content unloaded.
            if (IsDisposed || _unloaded)
                return;
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (_cheeseOrbitTime.HasValue)
            {
                var parameters = (CampaignEndingParameters)_parameters;
                // centre is the orbit centre relative to the cheese's template position.
                Vector2 centre = parameters.PirateAttack.CheeseOrbitCenter - parameters.Altar.Cheese.Position;
                _cheeseOrbitTime += elapsedSeconds;
                // Rotating -centre about centre gives a value that is zero at time 0 and then
                // circles centre at radius |centre|, at CheeseOrbitRotation radians per second.
                _cheese.Position = centre + Vector2.Transform(-centre, Matrix.CreateRotationZ(parameters.PirateAttack.CheeseOrbitRotation * _cheeseOrbitTime.Value));
            }
            _creditsScene.Update(elapsedSeconds);
        }

        private void AddMessage(CampaignEndingParameters.MessageParameters message, bool slides)
        {
            var renderable = _scene.Add(message.Renderable, SceneDepth.HUD);
            // Each message stays hidden until its AppearTime event.
            renderable.Visible = false;
            if (slides)
                _slidingRenderables.Add(renderable);
            _timeline.AddEvent(() => renderable.Visible = true, message.AppearTime);
        }

        // Index 0: headings, 1: details.
        private void StartCreditMessage(int index, CampaignEndingParameters.CreditsParameters.EntryTemplate.ContentTemplate content)
        {
            // The slot's previous renderables are disposed before new ones are added.
            StopCreditMessage(index);
            var credits = ((CampaignEndingParameters)_parameters).Credits;
            var renderables = _creditMessages[index];
            foreach (var template in content.Renderables)
            {
                var renderable = _creditsScene.Add(template, SceneDepth.HUD);
                renderable.Position = content.StartPosition;
                // Starts fully transparent. An opacity rate of 1/EnterDuration reaches full
                // opacity just as the move ends.
                renderable.Color = new Vector4(1f, 1f, 1f, 0f);
                renderables.Add(renderable);
                // The velocity covers StartPosition to EndPosition in exactly EnterDuration.
                SetMotion(renderable, (content.EndPosition - content.StartPosition) / credits.EnterDuration, 1f / credits.EnterDuration);
            }
            _timeline.AddEvent(() => renderables.ForEach(renderable =>
            {
                // Snaps to the end position, since frame-by-frame motion may overshoot or fall
                // short.
                renderable.Position = content.EndPosition;
                StopMotion(renderable);
            }), credits.EnterDuration);
            // A rate of -1/ExitDuration fades from opaque to clear over ExitDuration; Cutscene
            // clamps alpha at 0.
            _timeline.AddEvent(() => renderables.ForEach(renderable => SetMotion(renderable, Vector2.Zero, -1f / credits.ExitDuration)),
                credits.EnterDuration + credits.WaitDuration);
        }

        private void StopCreditMessage(int index)
        {
            // Once content is unloaded, the renderables are left alone.
            if (_unloaded)
                return;
            foreach (var renderable in _creditMessages[index])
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

        /// <summary>
        /// Only sets the flag. Update and StopCreditMessage check it.
        /// </summary>
        protected override void UnloadContent() { _unloaded = true; }

        private void StopCreditMessages() { StopCreditMessage(0); StopCreditMessage(1); }
    }
}

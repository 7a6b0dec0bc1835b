/*
 * Tests the menu, screen and video layers against a new Scene on the shared game's device and
 * content. They cover menu movement and choice events, a numeric screen item held within its
 * bounds, sprite animation timing, and depth order checked by reading back rendered pixels. Each
 * test hides, disposes or clears what it shows.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Game.GameEntities;
using NinjaCrash.Game.Gui;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.Video;
using NinjaCrash.Video;
using Xunit;

namespace NinjaCrash.Game.Tests
{
    [Collection("game")]
    public class EngineTests
    {
        private readonly GameFixture _fixture;
        private readonly Scene _scene;
        private readonly Audio _audio;
        private readonly MenusParameters _menus;

        public EngineTests(GameFixture fixture)
        {
            _fixture = fixture;
            // xUnit builds a new instance for each test, so every test gets its own scene.
            _scene = new Scene(fixture.Game.GraphicsDevice, fixture.Game.Content);
            _audio = (Audio)fixture.Game.Services.GetService(typeof(Audio));
            _menus = fixture.Game.Content.Load<MenusParameters>("gameparameters#parameters\\menus");
        }

        [Fact]
        public void MenuMovesWithThePadAndChoosesById()
        {
            var menu = new Menu(_fixture.Game.Content, _scene, _audio, _menus.MainMenu);
            var input = GamePadInputSource.FromPlayerIndex(PlayerIndex.One);
            VirtualPad pad = _fixture.Pad;
            int chosen = -1, cancelled = 0;
            // The chosen id is read from the menu itself when the event fires.
            menu.SelectionMade += (sender, e) => chosen = sender.SelectedId;
            menu.SelectionCancelled += (sender, e) => cancelled++;
            menu.Show();
            Action update = () => menu.Update(input, 1f / 60);

            pad.Tap(Buttons.DPadUp, input, update);
            Assert.Equal(0, menu.SelectedIndex);
            pad.Tap(Buttons.DPadDown, input, update);
            pad.Tap(Buttons.DPadDown, input, update);
            pad.Tap(Buttons.DPadUp, input, update);
            Assert.Equal(1, menu.SelectedIndex);
            pad.Tap(Buttons.A, input, update);
            // The handler must receive item 1's Id, the item selected at that point.
            Assert.Equal(_menus.MainMenu.MenuItems[1].Id, chosen);
            pad.Tap(Buttons.B, input, update);
            Assert.Equal(1, cancelled);
            menu.Hide();
        }

        [Fact]
        public void NumericItemStaysWithinItsBoundsAndReportsChanges()
        {
            ScreenTemplate template = _menus.OptionsScreen;
            var numeric = template.ScreenItems.OfType<ScreenTemplate.NumericTemplate>().First();
            var screen = new Screen(_fixture.Game.Content, _scene, _audio, template);
            var input = GamePadInputSource.FromPlayerIndex(PlayerIndex.One);
            VirtualPad pad = _fixture.Pad;
            var changes = new System.Collections.Generic.List<ScreenItemValueChangedEventArgs>();
            screen.ScreenItemValueChanged += (sender, e) => changes.Add(e);
            screen.Show();
            Action update = () => screen.Update(input, 1f / 60);
            // Starting at the maximum, Left is tried on each item, with Down moving focus when
            // Left changed nothing, until the numeric item drops; the item count bounds the
            // search.
            screen.SetValue(numeric.Id, numeric.MaximumValue);
            for (int i = 0; i < template.ScreenItems.Length && screen.GetValue(numeric.Id) == numeric.MaximumValue; i++)
            {
                pad.Tap(Buttons.DPadLeft, input, update);
                if (screen.GetValue(numeric.Id) == numeric.MaximumValue)
                    pad.Tap(Buttons.DPadDown, input, update);
            }

            // One Left step from the maximum is expected to lower it by exactly 1.
            Assert.Equal(numeric.MaximumValue - 1, screen.GetValue(numeric.Id));
            // Right from maximum minus 1 must report one change with its old and new values.
            pad.Tap(Buttons.DPadRight, input, update);
            var change = changes.Last();
            Assert.Equal(numeric.Id, change.ScreenItemId);
            Assert.Equal(numeric.MaximumValue - 1, change.OldValue);
            Assert.Equal(numeric.MaximumValue, change.NewValue);
            // Right at the maximum and Left at the minimum must leave the value where it is.
            pad.Tap(Buttons.DPadRight, input, update);
            Assert.Equal(numeric.MaximumValue, screen.GetValue(numeric.Id));
            screen.SetValue(numeric.Id, numeric.MinimumValue);
            pad.Tap(Buttons.DPadLeft, input, update);
            Assert.Equal(numeric.MinimumValue, screen.GetValue(numeric.Id));
            screen.Hide();
        }

        [Fact]
        public void SpriteAnimationEndsAfterItsDurationAndLoopsWhenAsked()
        {
            var template = new SpriteInstanceTemplate { SkinAssetName = "sprites\\ninja", Animation = "stand" };
            SpriteInstance sprite = _scene.Add(template, SceneDepth.Ninjas);
            // The duration is read from the same sprite asset, so the test follows the data.
            float duration = _fixture.Game.Content.Load<Sprite>("sprites\\ninja").GetAnimation(Ninja.Animations.Slash).Duration;

            sprite.Play(Ninja.Animations.Slash, false);
            // Two steps of 0.6 durations each: unfinished after the first, finished after the
            // second, where the time clamps at the duration.
            _scene.Update(duration * 0.6f);
            Assert.False(sprite.IsAnimationFinished());
            _scene.Update(duration * 0.6f);
            Assert.True(sprite.IsAnimationFinished());

            sprite.Play(Ninja.Animations.Slash, true);
            // Looping wraps 1.5 durations to 0.5, compared to 3 decimal places; Play resets the
            // time to zero first.
            _scene.Update(duration * 1.5f);
            Assert.False(sprite.IsAnimationFinished());
            Assert.Equal(duration * 0.5f, sprite.AnimationTime, 3);
            sprite.Dispose();
        }

        [Fact]
        public void SceneDrawsNearerDepthsOverFurtherOnes()
        {
            GraphicsDevice device = _fixture.Game.GraphicsDevice;
            // SetRenderTarget sizes the viewport to this target, so the scene's scale is 1 and
            // virtual pixels match target pixels.
            var target = new RenderTarget2D(device, Scene.VirtualWidth, Scene.VirtualHeight);
            Func<Vector4, int, StaticImageTemplate> image = (color, relativeDepth) => new StaticImageTemplate {
                ImageAssetName = "textures\\placeholder", Region = new Rectangle(0, 0, 100, 100), Color = color, RelativeDepth = relativeDepth };
            // The blue HUD image is added first yet must draw over both background images, since
            // Insert orders by depth before order added.
            _scene.Add(image(new Vector4(0, 0, 1, 1), 0), SceneDepth.HUD);
            _scene.Add(image(new Vector4(1, 0, 0, 1), 0), SceneDepth.Background);
            // At equal depth, green with RelativeDepth 5 draws after red with 0.
            _scene.Add(image(new Vector4(0, 1, 0, 1), 5), SceneDepth.Background);

            device.SetRenderTarget(target);
            device.Clear(Color.Black);
            _scene.Draw();
            device.SetRenderTarget(null);
            var pixels = new Color[Scene.VirtualWidth * Scene.VirtualHeight];
            target.GetData(pixels);
            Assert.Equal(Color.Blue, pixels[50 * Scene.VirtualWidth + 50]);

            _scene.Clear();
            _scene.Add(image(new Vector4(1, 0, 0, 1), 0), SceneDepth.Background);
            _scene.Add(image(new Vector4(0, 1, 0, 1), 5), SceneDepth.Background);
            device.SetRenderTarget(target);
            _scene.Draw();
            device.SetRenderTarget(null);
            target.GetData(pixels);
            // With the HUD image gone, green wins; it is written as (0,255,0) because Color.Green
            // in XNA is (0,128,0).
            Assert.Equal(new Color(0, 255, 0), pixels[50 * Scene.VirtualWidth + 50]);
            _scene.Clear();
        }
    }
}

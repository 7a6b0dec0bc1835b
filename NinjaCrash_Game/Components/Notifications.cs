/*
 * Pop-up scroll announcing unlocks. It subscribes to GameProgressTracker's static unlock events
 * and shows one notification at a time, queuing the rest. Each plays an open animation, then shows
 * the player's icon for OpenDuration, then plays the close animation. When that finishes, the
 * scene is cleared and the next queued notification starts. It draws over everything else and uses
 * the game's shared content manager.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class Notifications : DrawableGameComponent
    {
        private readonly Queue<Notification> _notificationQueue = new Queue<Notification>();
        private NotificationsParameters _parameters;
        private Audio _audio;
        private Scene _scene;
        private bool _notificationInProgress;
        private SpriteInstance _scroll;
        private Renderable _playerIcon;
        private float _openTime;

        public Notifications(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            // Drawn after every other component.
            DrawOrder = int.MaxValue;
            // Static events, so Dispose must unsubscribe them.
            GameProgressTracker.NinjaSkillUnlocked += tracker_NinjaSkillUnlocked;
            GameProgressTracker.LevelUnlocked += tracker_LevelUnlocked;
            GameProgressTracker.CharacterUnlocked += tracker_CharacterUnlocked;
        }

        protected override void LoadContent()
        {
            ContentManager content = Game.Services.GetService<ContentManager>();
            _audio = Game.Services.GetService<Audio>();
            _parameters = content.Load<NotificationsParameters>("gameparameters#parameters\\notifications");
            _scene = new Scene(GraphicsDevice, content);
        }

        protected override void Dispose(bool disposing)
        {
            GameProgressTracker.NinjaSkillUnlocked -= tracker_NinjaSkillUnlocked;
            GameProgressTracker.LevelUnlocked -= tracker_LevelUnlocked;
            GameProgressTracker.CharacterUnlocked -= tracker_CharacterUnlocked;
            base.Dispose(disposing);
        }

        private void tracker_NinjaSkillUnlocked(GameProgressTracker sender, EventArgs e) { QueueNotification(sender.PlayerIndex, NotificationType.NinjaSkillUnlocked); }
        private void tracker_LevelUnlocked(GameProgressTracker sender, EventArgs e) { QueueNotification(sender.PlayerIndex, NotificationType.LevelUnlocked); }
        private void tracker_CharacterUnlocked(GameProgressTracker sender, EventArgs e) { QueueNotification(sender.PlayerIndex, NotificationType.CharacterUnlocked); }

        public override void Update(GameTime gameTime)
        {
            // Nothing updates between notifications.
            if (!_notificationInProgress) { return; }
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _scene.Update(elapsedSeconds);
            // Waits for the current open or close animation to finish.
            if (!_scroll.IsAnimationFinished()) { return; }
            // Reached after the close animation has finished.
            if (_openTime >= _parameters.Scroll.OpenDuration)
            {
                _scene.Clear();
                _notificationInProgress = false;
                if (_notificationQueue.TryDequeue(out Notification next)) { ShowNotification(next.Player, next.Type); }
                return;
            }
            _openTime += elapsedSeconds;
            // Time running out hides the icon, which triggers the close animation once.
            _playerIcon.Visible = _openTime < _parameters.Scroll.OpenDuration;
            if (!_playerIcon.Visible) { _scroll.Play(new StringId(_parameters.Scroll.CloseAnimationName), false); }
        }

        private void ShowNotification(PlayerIndex player, NotificationType type)
        {
            // Defaults to the character scroll; the other two types override it.
            var template = _parameters.CharacterUnlockedScrollSprite;
            if (type == NotificationType.NinjaSkillUnlocked)
                template = _parameters.NinjaSkillUnlockedScrollSprite;
            else if (type == NotificationType.LevelUnlocked)
                template = _parameters.LevelUnlockedScrollSprite;
            _notificationInProgress = true;
            _openTime = 0f;
            _scroll = _scene.Add(template, SceneDepth.HUD);
            _scroll.Play(new StringId(_parameters.Scroll.OpenAnimationName), false);
            _playerIcon = _scene.Add(_parameters.PlayerIcons[(int)player], SceneDepth.HUD);
            _playerIcon.Position = template.Position + _parameters.Scroll.PlayerIconOffset;
            _playerIcon.Visible = false;
            _audio.Play(_parameters.Scroll.OpenSoundEffect);
        }

        public override void Draw(GameTime gameTime) { _scene.Draw(); }

        public void QueueNotification(PlayerIndex player, NotificationType type)
        {
            // Queued while one is showing, otherwise shown at once.
            if (_notificationInProgress) { _notificationQueue.Enqueue(new Notification(player, type)); }
            else { ShowNotification(player, type); }
        }

        private partial struct Notification
        {
            public readonly PlayerIndex Player;
            public readonly NotificationType Type;

            public Notification(PlayerIndex player, NotificationType type)
            {
                Player = player;
                Type = type;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash;
using NinjaCrash.Templates.Parameters;
using NinjaCrash.Templates.Video;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class Notifications : DrawableGameComponent
    {
        private const string ParametersAssetName = "gameparameters#parameters\\notifications";

        private readonly Queue<Notification> _notificationQueue = new Queue<Notification>();
        private NotificationsParameters _parameters;
        private Audio _audio;
        private Scene _scene;
        private bool _notificationInProgress;
        private SpriteInstance _scroll;
        private Renderable _playerIcon;
        private float _openTime;
        private bool _closing;

        public Notifications(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            DrawOrder = int.MaxValue;
            GameProgressTracker.NinjaSkillUnlocked += tracker_NinjaSkillUnlocked;
            GameProgressTracker.LevelUnlocked += tracker_LevelUnlocked;
            GameProgressTracker.CharacterUnlocked += tracker_CharacterUnlocked;
        }

        protected override void LoadContent()
        {
            ContentManager content = Game.Services.GetService<ContentManager>();
            _audio = Game.Services.GetService<Audio>();
            _parameters = content.Load<NotificationsParameters>(ParametersAssetName);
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

        // A scroll opens, stays open for its duration with the player's icon on it, closes, then the next one opens.
        public override void Update(GameTime gameTime)
        {
            if (!_notificationInProgress) { return; }
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _scene.Update(elapsedSeconds);
            if (!_scroll.IsAnimationFinished()) { return; }
            if (_closing)
            {
                _scroll.Dispose();
                _playerIcon.Dispose();
                if (_notificationQueue.Count > 0)
                {
                    Notification next = _notificationQueue.Dequeue();
                    ShowNotification(next.Player, next.Type);
                }
                else { _notificationInProgress = false; }
            }
            else
            {
                _playerIcon.Visible = true;
                _openTime += elapsedSeconds;
                if (_openTime >= _parameters.Scroll.OpenDuration)
                {
                    _closing = true;
                    _playerIcon.Visible = false;
                    _scroll.Play(new StringId(_parameters.Scroll.CloseAnimationName), false);
                }
            }
        }

        private void ShowNotification(PlayerIndex player, NotificationType type)
        {
            SpriteInstanceTemplate template;
            switch (type)
            {
                case NotificationType.NinjaSkillUnlocked: template = _parameters.NinjaSkillUnlockedScrollSprite; break;
                case NotificationType.LevelUnlocked: template = _parameters.LevelUnlockedScrollSprite; break;
                default: template = _parameters.CharacterUnlockedScrollSprite; break;
            }
            _notificationInProgress = true;
            _closing = false;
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

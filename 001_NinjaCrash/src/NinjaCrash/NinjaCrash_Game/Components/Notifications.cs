using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash;
using NinjaCrash.Business;
using NinjaCrash.Sound;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;

namespace NinjaCrash.Game.Components
{
    internal sealed partial class Notifications : DrawableGameComponent
    {
        public override void Draw(GameTime gameTime) { _scene.Draw(); }

        public void QueueNotification(PlayerIndex player, NotificationType type)
        {
            if (_notificationInProgress) { _notificationQueue.Enqueue(new Notification(player, type)); }
            else { ShowNotification(player, type); }
        }

        private partial struct Notification
        {
            public Notification(PlayerIndex player, NotificationType type)
            {
                Player = player;
                Type = type;
            }
        }
    }
}

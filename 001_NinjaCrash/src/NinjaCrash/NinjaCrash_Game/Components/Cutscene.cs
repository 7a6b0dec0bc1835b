using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NinjaCrash.Business;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;

namespace NinjaCrash.Game.Components
{
    internal abstract partial class Cutscene : DrawableGameComponent
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MediaPlayer.Stop();
                _timeline.Clear();
                _scene.Clear();
                _content.Dispose();
                _disposed = true;
            }
            base.Dispose(disposing);
        }

        protected bool IsDisposed { get { return _disposed; } }

        #region Anonymous Methods

        private void HoldFadeColor() { _fade.FromColor = _fade.ToColor; }

        #endregion
    }
}

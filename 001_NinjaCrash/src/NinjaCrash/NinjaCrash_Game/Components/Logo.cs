using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Business;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates.Graphics;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;

namespace NinjaCrash.Game.Components
{
    public sealed partial class Logo : DrawableGameComponent
    {
        protected override void UnloadContent() { _content.Dispose(); }
    }
}

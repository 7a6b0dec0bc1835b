using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Business;
using NinjaCrash.Circus;
using NinjaCrash.Circus.Tweening;
using NinjaCrash.Templates.Graphics;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;
using NinjaCrash.Video.Text;

namespace NinjaCrash.Game.Components
{
    public sealed partial class LoadingScreen : DrawableGameComponent
    {
        static LoadingScreen() { _random = new Random(); }
    }
}

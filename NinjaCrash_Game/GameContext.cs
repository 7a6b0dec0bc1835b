/*
 * Gathers the services one match shares (content, graphics device, physics world, scene, audio,
 * entity manager and timeline) together with fixed match settings, so each entity reaches all of
 * them through one reference. The constructor fills every readonly field and then points the
 * entity manager back at this context. Of the settable properties, the constructor gives only
 * UpdatePhase a value; difficulty, level template and navigation graph stay at their defaults
 * until someone assigns them.
 */
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Time;

namespace NinjaCrash.Game
{
    internal sealed partial class GameContext
    {
        public readonly Audio Audio;
        public readonly GameEntityManager GameEntities;
        /// <summary>
        /// When true, Ninja.IsEnemy also treats teammates as enemies.
        /// </summary>
        public readonly bool FriendlyFire;
        public readonly ContentManager Content;
        public readonly GraphicsDevice Graphics;
        public readonly World World;
        public readonly Video.Scene Scene;
        public readonly Timeline Timeline;
        public readonly GameType GameType;

        public GameContext(
            ContentManager content, 
            GraphicsDevice graphics,
            World world,
            Video.Scene scene,
            Audio audio,
            GameEntityManager entities,
            Timeline timeline,
            GameType gameType,
            bool friendlyFire)
        {
            Content = content;
            Graphics = graphics;
            World = world;
            Scene = scene;
            Audio = audio;
            GameEntities = entities;
            Timeline = timeline;
            GameType = gameType;
            FriendlyFire = friendlyFire;
            UpdatePhase = UpdatePhase.NotUpdating;
            // The back-link is set last, so the manager is handed a context whose fields are all
            // filled.
            entities.Context = this;
        }

        public UpdatePhase UpdatePhase { get; set; }

        public int CampaignDifficultyLevel { get; set; }

        public Templates.LevelTemplate LevelTemplate { get; set; }

        public NavigationGraph NavigationGraph { get; set; }
    }
}

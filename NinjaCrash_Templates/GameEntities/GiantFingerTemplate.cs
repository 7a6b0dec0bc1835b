/*
 * Template holding only a push distance for a giant-finger entity, whose runtime class is resolved
 * by assembly-qualified name and throws if it is missing.
 */
using System;

namespace NinjaCrash.Templates.GameEntities
{
    public sealed class GiantFingerTemplate : IGameEntityTemplate
    {
        public float PushDistance;

        #region IGameEntityTemplate Members

        Type IGameEntityTemplate.GameEntityType
        {
            get
            {
                return Type.GetType("NinjaCrash.Game.GameEntities.GiantFinger, NinjaCrash_Game", true, false);
            }
        }

        #endregion
    }
}

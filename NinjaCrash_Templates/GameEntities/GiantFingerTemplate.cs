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
                Type giantFingerType = Type.GetType("NinjaCrash.Game.GameEntities.GiantFinger, NinjaCrash_Game", true, false);
                return giantFingerType;
            }
        }

        #endregion
    }
}

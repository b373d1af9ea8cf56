/*
 * Pairs a motion module with the Body it drives on a stage.
 */
using Horde;

namespace Assets.Scripts.Motion
{
    public class Actor
    {
        #region interacting modules and props

        public AbstractMotionModule Motion;
        public Body Body;
        #endregion interacting modules and props
    }
}

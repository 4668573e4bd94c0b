/*
 * Path event that hands a follower reaching its Distance over to a ShonCloudController through
 * GainControl.
 */
using _Project._Scripts.Gameplay.Special;

namespace _Project._Scripts.Gameplay.Path
{
    public class PathEvent_ChangeController : AbstractPathEvent
    {
        public ShonCloudController Controller;

        public override void ApplyToFollower(PathFollower follower)
        {
            Controller.GainControl(follower);
        }
    }
}

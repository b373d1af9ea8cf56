using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using UnityEngine;

namespace Alvario.Stonies.Tracking.CrossPromotion
{
    /// <summary>
    /// The popup of a cross-promotion advert sent by the backend; OK opens the advertised link and closes it.
    /// </summary>
    public class CrossPromotionNotification : BackendNotification<CrossPromotionNotificationData>
    {
        public void OnOkay()
        {
            if (_data != null && !string.IsNullOrEmpty(_data.Link))
            {
                Application.OpenURL(_data.Link);
            }

            Close();
        }
    }
}

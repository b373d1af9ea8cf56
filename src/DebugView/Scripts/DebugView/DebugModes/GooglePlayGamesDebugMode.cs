/*
 * Adds buttons that ask the mobile platform manager to force authentication or to open the
 * achievements screen. The manager is fetched from the service locator on each click. The mode
 * also shows the social platform's authentication state.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Achievements.MobilePlatforms;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GalsaNia.Code.Scripts.DebugView.DebugModes
{
    public class GooglePlayGamesDebugMode : AbstractDebugMode
    {
        public GooglePlayGamesDebugMode() : base()
        {

        }

        public override string Name { get { return "Google Play/Game Center Debug Mode";} }

        public override string Description { get { return "Debug mobile platform Integrations"; } }

        public override int Priority { get { return 120; } }

        public override void PrintScrollViewContent() { }

        public override void PrintStaticContent()
        {
            if (GUILayout.Button("Force Authenticate", DebugView.BUTTON_STYLE))
            {
                ServiceLocator.Instance.GetService<IMobilePlatformManager>().ForceAuthenticate();                
            }

            if (GUILayout.Button("Show Achievements UI", DebugView.BUTTON_STYLE))
            {
                ServiceLocator.Instance.GetService<IMobilePlatformManager>().ShowAchievementsUI();
            }            

            // Read from Social.localUser on every draw, so the label follows sign-in without a
            // refresh.
            GUILayout.Label("Authenticated: " + Social.localUser.authenticated.ToString(), DebugView.LABEL_STYLE);
            // Name and id are only shown once the local user is authenticated.
            if(Social.localUser.authenticated)
            {
                GUILayout.Label("User: " + Social.localUser.userName + " (" + Social.localUser.id + ")", DebugView.LABEL_STYLE);
            }                        
        }
    }
}

/*
 * Base popup data with title, content and close-button permission. Unless overridden,
 * DefaultPopupsFlags is NotDefaultInputMode ORed with AdditionalFlags, so setting AdditionalFlags
 * can add flags but cannot drop that default. Priority and WindowMode return fixed values unless a
 * subclass overrides them. Equals counts two instances as equal when runtime type, title, content
 * and priority all match.
 */
namespace GalsaNia.Quatatia.Modules.Notifications
{
     public class BaseNotificationData : INotificationData
     {
         PopupFlag _additionalFlags;
         protected bool _mayUseCloseButton = true;
         PopupFlag _popupFlags = PopupFlag.NotDefaultInputMode;

         public string Content { get; set; }

         public virtual PopupFlag DefaultPopupsFlags
         {
             get { return _popupFlags | _additionalFlags; }
         }

         public virtual PopupFlag AdditionalFlags
         {
             get { return _additionalFlags; }
             set { _additionalFlags = value; }
         }

         public virtual PopupPriority Priority
         {
             get { return PopupPriority.PRIORITY_NORMAL; }
         }

         public string Title { get; set; }

         public virtual WindowMode WindowMode
         {
             get { return WindowMode.None; }
         }

         public bool MayUseCloseButton
         {
             get { return _mayUseCloseButton; }
             set { _mayUseCloseButton = value; }
         }

         public virtual bool Equals(INotificationData other)
         {
             return GetType() == other.GetType() &&
                    Title == other.Title &&
                    Content == other.Content &&
                    Priority == other.Priority;
         }
     }

}

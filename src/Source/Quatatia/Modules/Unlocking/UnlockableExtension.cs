/*
 * Extension that checks an unlockable's id against the unlock manager. The manager is fetched from
 * the service locator on first use and cached from then on.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Unlocking;

public static class UnlockableExtension {
  private static IUnlockManager _manager;
  private static IUnlockManager UnlockManager {
    get {
      if (_manager == null) {
        _manager = ServiceLocator.Instance.GetService<IUnlockManager>();
      }
      return _manager;
    }
  }

  public static bool IsUnlocked(this IUnlockable unlockable) {
    return UnlockManager.IsFeatureUnlocked(unlockable.Id);
  }
}

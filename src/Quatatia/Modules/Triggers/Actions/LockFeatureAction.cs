/*
 * Trigger action, read from JSON with a "feature" key, that locks that feature through the unlock
 * manager when executed; the global action parameters are not used.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.User;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions {
  [System.Serializable]
  class LockFeatureAction : VOAction {
    public LockFeatureAction() {
    }

    [JsonProperty("feature")]
    public UnlockableFeature Feature { get; set; }

    public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams) {
      ServiceLocator.Instance.GetService<IUnlockManager>().LockFeature(Feature);
    }
  }
}

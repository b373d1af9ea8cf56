/*
 * Trigger action, read from JSON with a "feature" key, that unlocks that feature through the
 * unlock manager; the manager announces it only if the feature was still locked, and the global
 * parameters are ignored.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Unlocking;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions {
  [System.Serializable]
  public class UnlockFeatureAction : VOAction {
    public UnlockFeatureAction() {
    }

    [JsonProperty("feature")]
    public UnlockableFeature Feature { get; set; }

    public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams) {
      ServiceLocator.Instance.GetService<IUnlockManager>().UnlockFeature(Feature);
    }
  }
}

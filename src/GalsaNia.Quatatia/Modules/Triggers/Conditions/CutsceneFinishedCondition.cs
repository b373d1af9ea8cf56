/*
 * Trigger condition that is met once the cutscene manager lists cutscene_id as finished. It
 * re-evaluates progress on every CutsceneFinishedMessage.
 */
using System;
using GalsaNia.WonderlandEditor;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cutscenes;
using GalsaNia.Quatatia.Modules.Cutscenes.Messages;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    public class CutsceneFinishedCondition : VOCondition
    {
        public string cutscene_id { get; set; }

        protected override int CalcProgress()
        {
            // Progress is 1 when finished and 0 otherwise. Progress refreshes when a cutscene
            // ends, although the id is recorded when playback starts.
            return ServiceLocator.Instance.GetService<ICutsceneManager>().IsCutsceneFinished(cutscene_id) ? 1 : 0;
        }

        protected override void Init()
        {
            Subscribe(_bus.Subscribe<CutsceneFinishedMessage>(OnCutsceneFinished));
        }

        private void OnCutsceneFinished(CutsceneFinishedMessage msg)
        {
            RefreshProgress();
        }
        
        public override string GetTaskText()
        {
            return string.Empty;
        }
    }
}

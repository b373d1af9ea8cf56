/*
 * Trigger action that publishes a StartCutsceneMessage for cutscene_name at a position built from
 * the cell coordinates.
 */
using System;
using System.Collections.Generic;
using GalsaNia.WonderlandEditor;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cutscenes;
using GalsaNia.Quatatia.Modules.Cutscenes.Messages;
using UnityEngine;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [Serializable]
    public class StartCutsceneAction : VOAction, IAction
    {
        public string cutscene_name { get; set; }

        public int cell_x { get; set; }
        public int cell_y { get; set; }
        public int cell_z { get; set; }


        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
            // Cell coordinates map to world space as (x, z, -y). For example, cell (3, 5, 1) gives
            // position (3, 1, -5). No actors are passed.
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new StartCutsceneMessage(cutscene_name, new Vector3(cell_x, cell_z ,-cell_y), this));
        }
    }
}

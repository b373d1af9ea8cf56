/*
 * Response of the getDialogues template request, holding the dialogue templates that
 * DialogueManager loads.
 */
using System;
using System.Collections.Generic;

using GalsaNia.Quatatia.Modules.Templates;

namespace GalsaNia.Quatatia.Modules.Dialogues.DataTransfer
{
    [System.Serializable]
    public class GetDialoguesResponse
    {
        public List<VODialogueTemplate> Dialogues { get; set; }
    }
}

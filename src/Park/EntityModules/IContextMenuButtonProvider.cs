/*
 * Supplies the button configurations an entity contributes to its context menu.
 */
using GalsaNia.Quatatia.Input.ContextMenu; 
using System.Collections.Generic;
namespace GalsaNia.Quatatia.Park.EntityModules {
    public interface IContextMenuButtonProvider {
        IEnumerable<ContextMenuButtonConfig> GetButtonConfig(); 
    }
}

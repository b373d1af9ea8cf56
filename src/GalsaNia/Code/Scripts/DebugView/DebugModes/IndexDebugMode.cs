/*
 * Index menu listing every other registered debug mode as an option that switches the view to it;
 * it blocks input and has the lowest priority of the modes shown here.
 */
using UnityEngine;
using System;

namespace GalsaNia.Code.Scripts.DebugView.DebugModes
{
    public class IndexDebugMode : AbstractOptionsDebugMode
    {
        DebugView _view;

        public IndexDebugMode(DebugView view) : base()
        {
            _view = view;
        }

        // Static content ===============================================
        public override string Name { get { return "Index"; } }
        public override string Description { get { return string.Empty; } }

        public override int Priority { get { return -1; } }

        public override bool BlockInput { get { return true; } }

    protected override void FillOptions(OptionsCollection options)
        {
            // The base constructor calls FillOptions before _view is assigned, so the first fill
            // finds null and adds nothing; the list is filled only if RebuildOptions runs later.
            if (_view != null && _view.Modes != null)
            {
                foreach (AbstractDebugMode mode in _view.Modes)
                {
                    if(mode == this) { continue;  }

                    AbstractDebugMode localMode = mode;
                    options.AddOption(
                        mode.Name,
                        () =>
                        {
                            _view.SetMode(localMode);
                        },
                        null);
                }
            }
        }

    }
}

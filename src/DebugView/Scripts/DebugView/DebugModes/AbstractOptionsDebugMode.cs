/*
 * Base for debug modes whose content is a menu that subclasses build in FillOptions; the shared
 * OptionsCollection takes input in Update and draws in the scroll view.
 */
namespace GalsaNia.Code.Scripts.DebugView
{
    public abstract class AbstractOptionsDebugMode : AbstractDebugMode
    {
        OptionsCollection _options;

        protected abstract void FillOptions(OptionsCollection options);

        public AbstractOptionsDebugMode()
        {
            _options = new OptionsCollection();
            // Called from the base constructor, before any subclass constructor body has run, so
            // fields set there are still unset at this point.
            FillOptions(_options);
        }

        public string CurrentGroup { get { return _options.CurrentGroup; } }

        public void RebuildOptions()
        {
            _options.Clear();
            FillOptions(_options);
        }

        public override void Update(bool viewEnabled)
        {
            base.Update(viewEnabled);

            if (_active && viewEnabled)
            {
                _options.Update();
            }
        }

        public override void PrintStaticContent() { }

        public override void PrintScrollViewContent()
        {
            _options.PrintContent();
        }
    }
}

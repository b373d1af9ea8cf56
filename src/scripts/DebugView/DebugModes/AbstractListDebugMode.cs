/*
 * Generic base for debug modes that show a filterable list of items. Subclasses fill _myList in
 * UpdateList, decide which items pass in Filter and draw each one in Draw. The passing items are
 * cached. The cache is dropped whenever the filter text changes or the mode is shown again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Code.Scripts.DebugView
{
    [Browsable(false)]
    public abstract class AbstractListDebugMode<T> : AbstractDebugMode where T : class
    {
        protected List<T> _myList = new List<T>();
        protected string _filter = string.Empty;
        protected T _selected = null;

        private string _oldFilter = string.Empty;
        private List<T> _filtered = null;
        private List<T> filtered
        {
            get
            {
                // Built lazily and kept until _filtered is reset to null; a null _myList yields an
                // empty list.
                if (_filtered == null)
                {
                    if (_myList != null)
                    {
                        _filtered = _myList.Where(each => Filter(each)).ToList();
                    }
                    else
                    {
                        _filtered = new List<T>();
                    }
                }

                return _filtered;
            }
        }
        public AbstractListDebugMode()
        {
            // UpdateList is virtual and runs here, before any subclass constructor body.
            UpdateList();
        }

        public override string Name
        {
            get
            {
                return "Plain List of things";
            }
        }

        public override string Description
        {
            get
            {
                return "Allows you to easily make a list mode";
            }
        }

        public override int Priority
        {
            get
            {
                return 1000;
            }
        }

        public override void Show()
        {
            base.Show();
            UpdateList();
            // Clears the cache after reloading so the next draw filters the fresh list.
            _filtered = null;
        }

        protected virtual bool Filter(T filterObj)
        {
            return true;
        }

        protected virtual void UpdateList()
        {
        }

        public override void PrintStaticContent()
        {
        }

        public override void PrintScrollViewContent()
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Filter:");
            _filter = GUILayout.TextField(_filter);
            if (_filter != _oldFilter)
            {
                _filtered = null;
                _oldFilter = _filter;
            }
            GUILayout.EndHorizontal();
            GUILayout.Label("List:" + filtered.Count);
            // Reads the backing field directly; the filtered property call just above has already
            // rebuilt it if it was null.
            foreach (var t in _filtered)
            {
                Draw(t);
            }
        }

        protected virtual void Draw(T t)
        {
        }
    }
}

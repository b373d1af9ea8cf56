using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Fills a list view (<see cref="ListConfig"/>) from items: one item view (a <typeparamref name="TComp"/> on a child
    /// of the list) per item, the views already there used first and more made from the config's template; each view
    /// is updated through <see cref="UpdateDelegate"/> / <see cref="UpdateWithIndexDelegate"/>, and the views left over
    /// are hidden.
    /// </summary>
    public class ListProvider<TData, TComp> where TComp : Component
    {
        public delegate void UpdateViewModel(TComp comp, TData data);

        public delegate void UpdateViewModelWithIndex(TComp comp, TData data, int index);

        public UpdateViewModel UpdateDelegate;

        public UpdateViewModelWithIndex UpdateWithIndexDelegate;

        private readonly ListConfig _config;

        private readonly List<TComp> _views = new List<TComp>();

        private TComp[] _components = new TComp[0];

        public ListProvider(ListConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// The views of the items shown, in the items' order.
        /// </summary>
        public TComp[] Components
        {
            get { return _components; }
        }

        /// <summary>
        /// The views of the items shown (as <see cref="Components"/>).
        /// </summary>
        public IEnumerable<TComp> DataProvider
        {
            get { return _components; }
        }

        public void UpdateData(IEnumerable<TData> data)
        {
            List<TData> items = data != null ? data.ToList() : new List<TData>();
            CollectViews();
            for (int i = 0; i < items.Count; i++)
            {
                TComp view = GetView(i);
                if (view == null)
                {
                    items.RemoveRange(i, items.Count - i);
                    break;
                }
                view.gameObject.SetActive(true);
                if (UpdateDelegate != null)
                {
                    UpdateDelegate(view, items[i]);
                }
                if (UpdateWithIndexDelegate != null)
                {
                    UpdateWithIndexDelegate(view, items[i], i);
                }
            }
            for (int i = items.Count; i < _views.Count; i++)
            {
                _views[i].gameObject.SetActive(false);
            }
            _components = _views.Take(items.Count).ToArray();
        }

        private void CollectViews()
        {
            _views.RemoveAll(view => view == null);
            if (_config == null)
            {
                return;
            }
            foreach (Transform child in _config.Container)
            {
                TComp view = child.GetComponent<TComp>();
                if (view != null && !_views.Contains(view) && child.gameObject != _config.Prefab)
                {
                    _views.Add(view);
                }
            }
        }

        private TComp GetView(int index)
        {
            if (index < _views.Count)
            {
                return _views[index];
            }
            if (_config == null || _config.Prefab == null)
            {
                return null;
            }
            GameObject item = Object.Instantiate(_config.Prefab, _config.Container, false);
            TComp view = item.GetComponent<TComp>();
            if (view == null)
            {
                Object.Destroy(item);
                return null;
            }
            _views.Add(view);
            return view;
        }
    }
}

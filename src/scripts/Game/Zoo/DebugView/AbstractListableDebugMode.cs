using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Code.Scripts.DebugView {

    /// <summary>
    /// Abstract Class which serves as skeleton for debug modes that
    /// display a selectable list of things
    /// </summary>
    [Browsable(false)] // hide this mode from the mode selection (since it does not work on its own)
    public abstract class AbstractListableDebugMode<T> : AbstractDebugMode where T : class {

        /// <summary>
        /// Currently selected Entity
        /// </summary>
        protected T _selected;

        /// <summary>
        /// Your complete list of selectable things
        /// </summary>
		protected List<T> _myList = new List<T>();

        protected string _filter = string.Empty;
        private string _oldFilter = string.Empty;

        /// <summary>
        /// The virtual UpdateList runs here, before derived constructors. Overrides see their own
        /// fields still uninitialized.
        /// </summary>
        public AbstractListableDebugMode() {
            UpdateList();
        }

		/// <inheritdoc/>
		public override string Name {
			get { return	"List of things"; }
		}

		/// <inheritdoc/>
		public override string Description {
			get { return	"Allows you to easily make a listable mode"; }
		}

		/// <inheritdoc/>
		public override int Priority {
			get { return	1000; }
		}

		/// <summary>
		/// Called when the selected Entity changes, Use it to sync
		/// yourself to this event;
		/// </summary>
		/// <param name="select">new Selection</param>
		protected virtual void SetSelected(T select) {
			_selected = select;
		}

        private List<T> _filtered;
        /// <summary>
        /// Cached filtered view, rebuilt lazily after _filtered is set to null. Any change to
        /// _myList or to the filter must reset it.
        /// </summary>
        private List<T> filtered {
            get {
                if (_filtered == null) {
                    if (_myList != null) {
                        _filtered = _myList.Where(each => Filter(each)).ToList<T>();
					}
                    else {
                        _filtered = new List<T>();
                    }
                }

				return _filtered;
            }
        }

		/// <inheritdoc/>
		public override void Show() {
			base.Show();
			UpdateList();
		}

		/// <summary>
		/// Allows you to implement a custom filter for the displayed _things
		/// true is shown
		/// </summary>
		protected virtual bool Filter(T filterObj) {
			return true;
		}

        /// <summary>
        /// This is the place where you update your list of _things
        /// </summary>
        protected virtual void UpdateList() {
			_filtered = null;
			// After each list update, the selection resets to the first filtered item, or null if
			// nothing passes.
			SetSelected(filtered.FirstOrDefault());
		}

		//----------- STATIC Things -----//

		/// <inheritdoc/>
		public override void PrintStaticContent() {
			GUILayout.BeginHorizontal();
			GUILayout.Label("Filter:");
			_filter = GUILayout.TextField(_filter);
			// The cache is rebuilt only when the filter text changes. The selection is kept if it
			// is still visible; otherwise it moves to the first item, or null when nothing
			// matches. The default Filter ignores _filter.
			if (_filter != _oldFilter) {
				_filtered = null;
				_oldFilter = _filter;
				if (filtered.Count == 0) {
					SetSelected(null);
				}
				else if (filtered.IndexOf(_selected) < 0) {
					SetSelected(filtered.ElementAt(0));
				}
			}
			GUILayout.EndHorizontal();

			GUILayout.Label("Auswahlen:" + filtered.Count);
			if (_selected != null) {
				GUILayout.BeginHorizontal();
				if (GUILayout.Button("<", GUILayout.Width(20))) {
					// Wraps around: index 0 of 5 gives (0 + 5 - 1) % 5 = 4. Adding Count keeps the
					// operand non-negative.
					SetSelected(filtered[(filtered.IndexOf(_selected) + filtered.Count - 1) % filtered.Count]);
				}
				GUILayout.Label(filtered.IndexOf(_selected).ToString() + ") " + GetSelectedName());
				GUILayout.FlexibleSpace();
				if (GUILayout.Button(">", GUILayout.Width(20))) {
					// Wraps from the last index back to 0.
					SetSelected(filtered[(filtered.IndexOf(_selected) + 1) % filtered.Count]);
				}
				GUILayout.EndHorizontal();
			}
		}

		//----------- Scroll View -----//
		/// <inheritdoc/>
		public override void PrintScrollViewContent() {
			if (_selected != null) {
				DrawSelected();
			}
		}

		/// <summary>
		/// Called by guiDraw from Dummy Class if _things are available to prepare GUILayout
		/// </summary>
		protected virtual void DrawSelected() {
        
		}

        /// <summary>
        /// returns the current name of the selected _things
        /// </summary>
        protected virtual string GetSelectedName() {
            return "Dummy";
        }
		
    }

}

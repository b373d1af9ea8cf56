/*
 * Describes one popup button by its label, type and click callback, and Register binds it to a
 * Unity Button. A click runs the callback with the owning notification and then closes that
 * notification. The _clicked flag makes any later click do nothing. Deregister removes the stored
 * listener, and Show and Hide switch the button object on and off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public class NotificationButton
    {
        /// <summary>
        /// AbstractNotification sets this when it adds the button; it must be set before a click,
        /// because a click calls Notification.Close.
        /// </summary>
        public INotification Notification;
        protected Button _button;
        public delegate void NotificationDelegate(INotification notification);
        public NotificationDelegate _onClick { get; private set; }
        private string _label;
        public NotificationButtonType Type { get; private set; }
        private bool _clicked;
        private UnityAction _listener;

        public NotificationButton(string label, NotificationDelegate handler = null, NotificationButtonType type = NotificationButtonType.Standard)
        {
            _onClick = handler;
            _label = label;
            _clicked = false;
            this.Type = type;
        }

        public void OnUIButtonClicked(GameObject go)
        {
            // Only the first click runs the handler and Close.
            if (!_clicked)
            {
                OnClickHandler();
                Notification.Close();
                _clicked = true;
            }
        }

        protected virtual void OnClickHandler()
        {
            if (_onClick != null)
                _onClick(Notification);
        }

        public virtual void Register(Button button)
        {
            this._button = button;
            // The lambda is kept in _listener so Deregister can remove exactly this delegate.
            _listener = () => {
                this.OnUIButtonClicked(_button.gameObject);
            };
            button.onClick.AddListener(_listener);
            var text = _button.gameObject.GetComponentInChildren<Text>();
            // The label goes to the first Text on the button or its children; a button without
            // Text keeps the label from its prefab.
            if (text != null)
                text.text = _label; 
        }

        private void OnAnimationDone()
        {
            this.OnClickHandler();
            Notification.Close();
        }

        public void Deregister()
        {
            // Unity's bool check on _button also rejects a destroyed button; before Register both
            // _button and _listener are null, so nothing happens.
            if (_button && _button.gameObject != null && _listener != null)
                _button.onClick.RemoveListener(_listener);
        }

		public void Show() {
			if (_button != null) {
				_button.gameObject.SetActive(true);
			}
		}

		public void Hide() {
			if (_button != null) {
				_button.gameObject.SetActive(false);
			}
		}
	}
}

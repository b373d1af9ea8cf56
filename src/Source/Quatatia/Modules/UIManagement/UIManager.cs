/*
 * Shows queued UI providers one at a time. A provider that accepts when asked becomes the active
 * element until it calls UIElementRemoved. Providers that decline stay queued and are asked again
 * on each new entry, removal, input-mode change or hidden loading screen.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using UnityEngine;
using System;

namespace GalsaNia.Quatatia.Modules.UIManagement {
  public class UIManager : InitializableService, IUIManager {
    private IInputManager _input;
    private IUIProvider _currentlyActive;
    private List<IUIProvider> _queue = new List<IUIProvider>();

    public UIManager(IMessageBus messageBus, IInputManager input) : base(messageBus) {
      _input = input;
    }

    protected override void InitializeSelf() {
      _queue.Clear();
      IsInitializedSelf = true;
      _input.OnInputModeChanged += OnInputModeChanged;
      AddSubscribtionForCleanup(_bus.Subscribe<LoadingScreenHiddenMessage>(OnLoadingScreenHidden));
    }

    protected override void DeInitializeSelf() {
      _input.OnInputModeChanged -= OnInputModeChanged;
      _queue.Clear();
      _currentlyActive = null;
    }

    public void UIElementRemoved() {
      _currentlyActive = null;
      ShowNext();
    }

    public void AddToQueue(IUIProvider provider) {
      _queue.Add(provider);
      ShowNext();
    }

    public void ShowNext() {
      if (_currentlyActive == null && _queue.Count > 0) {
        int index = 0;
        // FirstOrDefault stops at the first provider that accepts, so index holds that provider's
        // out value.
        IUIProvider candiate = _queue.FirstOrDefault(e => e.ShowNext(out index));
        if (candiate != null) {
          _currentlyActive = candiate;
          int i = 0;
          int realIndex = 0;
          // Removes the index-th occurrence of the candidate, since one provider may be queued
          // more than once. Example: for queue A, B, A with candidate A and index 1, the loop
          // stops at i = 2.
          foreach (var entry in _queue) {
            if (entry == candiate) {
              if (realIndex == index) {
                break;
              } else {
                realIndex++;
              }
            }
            i++;
          }
          _queue.RemoveAt(i);
        }
      }
    }

    private void OnInputModeChanged(object sender, EventArgs e) {
      ShowNext();
    }

    private void OnLoadingScreenHidden(LoadingScreenHiddenMessage obj) {
      ShowNext();
    }
  }
}

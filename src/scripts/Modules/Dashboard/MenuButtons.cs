/*
 * Controls the expandable main menu: an Animator's Expand and Collapse triggers open and close it,
 * and every change of state hides all open windows. Other code opens it through
 * ToggleMenuButtonsMessage, through Goto navigation to one of the menu's windows, or through the
 * static Instance. The button handlers publish Navigate requests or open the shop, and
 * FocusAdvisor moves the camera to the advisor and clicks it. The drop locations point at a menu
 * button only while the menu is expanded.
 */
using System;
using System.Collections;
using System.Linq;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Achievements.Scripts;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Interaction;
using GalsaNia.Quatatia.Modules.Items.ProductParts.Scripts;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Tasks.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using UnityEngine.UI;

public class MenuButtons : MonoBehaviour
{
    public GameObject ButtonContainer;
    public Transform WarehouseButton;
    public Transform PartsButton;
    public GameObject MenuToggleButton;
    /// <summary>
    /// Set in Awake; if several instances exist, the last to awake wins.
    /// </summary>
    public static MenuButtons Instance;
    private bool _isActive;
    private bool _advisorButtonActive = true;
    private Animator _animator;
    protected IMessageBus _bus;
    private IShopManager _shop;
    private IInputMode _currentInputMode;

    public Vector3 WAREHOUSE_DROP_LOCATION
    {
        // Expanded: the warehouse button's position; collapsed: the toggle button's position
        // instead.
        get { return _isActive ? WarehouseButton.position : MenuToggleButton.transform.position; }
    }

    public Vector3 PARTS_DROP_LOCATION
    {
        get { return _isActive ? PartsButton.position : MenuToggleButton.transform.position; }
    }

    /// <summary>
    /// Goto navigation to any of these while the menu is collapsed expands it first; see
    /// OnNavigate.
    /// </summary>
    private Type[] MENU_WINDOW_TYPES = new Type[]
    {
        typeof(BoosterWindow),
        typeof(WarehouseWindow),
        typeof(ShopWindow),
        typeof(FriendsWindow),
        typeof(ProductPartsWindow),
        typeof(BankWindow)
    };

    void Awake()
    {
        _bus = ServiceLocator.Instance.GetService<IMessageBus>();
        _bus.Subscribe<Navigate>(OnNavigate);
        _bus.Subscribe<ToggleMenuButtonsMessage>(OnToggleMenu);
        _bus.Subscribe<ToggleAdvisorButtonMessage>(OnToggleAdvisorButton);
        _animator = GetComponent<Animator>();
        _shop = ServiceLocator.Instance.GetService<IShopManager>();

        Instance = this;
    }

    private void OnToggleAdvisorButton(ToggleAdvisorButtonMessage msg)
    {
        // Flips the flag on every message regardless of its content, so two messages restore the
        // original state; FocusAdvisor checks it.
        _advisorButtonActive = !_advisorButtonActive;
    }

    private void OnToggleMenu(ToggleMenuButtonsMessage msg)
    {
        // Only a mismatch toggles, so repeated show or hide messages have no further effect.
        if (msg.Show != _isActive)
        {
            ToggleButtons();
        }
    }

    private void OnNavigate(Navigate obj)
    {
        // The same Navigate is republished after the expand animation; by then _isActive is true,
        // so this handler lets the second copy pass instead of looping.
        if (obj.Action == NavigateAction.Goto && MENU_WINDOW_TYPES.Contains(obj.ScreenType) && _isActive == false &&
            gameObject.activeInHierarchy)
        {
            ToggleButtons();
            // The state info is read in the same frame the trigger is set, so the wait uses the
            // animator state current at that moment.
            StartCoroutine(WaitForAnim(_animator.GetCurrentAnimatorStateInfo(0), () =>
                 {
                     _bus.Publish(obj);
                 }));
        }
    }

    public void ToggleButtons()
    {
        ToggleButtons(!_isActive, null);
    }

    public void ToggleButtons(bool active, Action onAnimationDone = null)
    {
        // Already in the requested state: the callback runs at once, and no trigger fires and no
        // windows are hidden.
        if (_isActive == active)
        {
            if (onAnimationDone != null)
            {
                onAnimationDone();
            }

            return;
        }

        _isActive = active;
        _animator.SetTrigger(_isActive ? "Expand" : "Collapse");
        // Every actual toggle hides all windows, whether expanding or collapsing.
        _bus.Publish(new HideAllWindowsMessage(this));

        if (onAnimationDone != null)
        {
            StartCoroutine(WaitForAnim(_animator.GetCurrentAnimatorStateInfo(0), onAnimationDone));
        }
    }

    public void ShowBooster()
    {
        _bus.Publish(new Navigate(this, typeof(BoosterWindow), NavigateAction.Show, WindowMode.ShowBalance));
    }

    public void FocusAdvisor()
    {
        _currentInputMode = ServiceLocator.Instance.GetService<IInputManager>().GetCurrentInputMode();
        // Acts only while the advisor flag is set and the park input mode is active; otherwise the
        // click does nothing.
        if (_advisorButtonActive && _currentInputMode is ParkInputComponent)
        {
            var advisor3D = ServiceLocator.Instance.GetService<IHintsManager>().Advisor3D;

            // The camera focuses on the advisor's cell, any context menu closes, and then a click
            // on the advisor is simulated.
            _bus.Publish(new FocusMessage(advisor3D.Spatial.Cell, this));
            _bus.Publish(new HideContextMenuMessage(this));

            advisor3D.GetModule<EntityInteractionModule>().Interact(InteractionType.Click);
        }
    }

    public void ShowWarehouse()
    {
        _bus.Publish(new Navigate(this, typeof(WarehouseWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, new WarehouseWindowAction()));
    }

    public void ShowTaskWindow()
    {
        _bus.Publish(new Navigate(this, typeof(TaskWindow), NavigateAction.Show, WindowMode.ShowOverlay));
    }
    
    public void ShowShop()
    {
        // The shop is opened through the shop manager rather than a Navigate message.
        _shop.OpenShop();
    }

    public void ShowTradeWindow()
    {
        _bus.Publish(new Navigate(this, typeof(ProductPartsWindow), NavigateAction.Show, WindowMode.ShowOverlay));
    }

    public void ShowFriends()
    {
        _bus.Publish(new Navigate(this, typeof(FriendsWindow), NavigateAction.Show));
    }

    public void ShowAchievements()
    {
        _bus.Publish(new Navigate(this, typeof(AchievementWindow), NavigateAction.Show));
    }

    public void ShowSettings()
    {
        _bus.Publish(new Navigate(this, typeof(InfoWindow), NavigateAction.Show, WindowMode.ShowOverlay));
    }

    #region helper
    public void OnScaleChildrenButtons()
    {
        // GetComponentsInChildren includes the container's own transform, so the container is
        // punched too, along with every descendant. Each is punched by 0.1 on all axes over 1.5 s.
        foreach (var item in ButtonContainer.GetComponentsInChildren<Transform>())
        {
            iTween.PunchScale(item.gameObject, new Vector3(0.1f, 0.1f, 0.1f), 1.5f);
        }
    }

    private IEnumerator WaitForAnim(AnimatorStateInfo anim, Action onDone)
    {
        // Waits the state's length times its speed, for example 0.5 s for a 0.5 s state at speed
        // 1.
        yield return new WaitForSeconds(anim.length * anim.speed);
        onDone();
    }
    #endregion
}

using System;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia
{
    /// <summary>
    /// Asks the navigator to show or close the window of the given type; once shown, it is the navigator's current
    /// navigation and knows its window.
    /// </summary>
    public class Navigate : MessageBase
    {
        public Navigate(object sender, Type screenType, NavigateAction navigateAction = NavigateAction.Show,
            WindowMode mode = WindowMode.None, BaseWindowAction action = null, bool animate = false,
            bool allowPop = false, bool allowStay = false, string music = null, string sound = null,
            bool recordInBreadcrumb = true, bool ignoreMessageMode = false, bool hideRightContainer = false,
            bool cancellable = false)
            : base(sender)
        {
            ScreenType = screenType;
            Action = navigateAction;
            Mode = mode;
            WindowAction = action;
            Animate = animate;
            AllowPop = allowPop;
            AllowStay = allowStay;
            Music = music;
            Sound = sound;
            RecordInBreadcrumb = recordInBreadcrumb;
            IgnoreMessageMode = ignoreMessageMode;
            HideRightContainer = hideRightContainer;
            Cancellable = cancellable;
        }

        /// <summary>
        /// The type of the window (a component of the window's game object).
        /// </summary>
        public Type ScreenType { get; private set; }

        /// <summary>
        /// What to do with the window; the back button turns the current navigation into a close.
        /// </summary>
        public NavigateAction Action { get; set; }

        public WindowMode Mode { get; private set; }

        /// <summary>
        /// What the window is to show, handed to it when it is shown.
        /// </summary>
        public BaseWindowAction WindowAction { get; private set; }

        public bool Animate { get; private set; }

        public bool AllowPop { get; private set; }

        public bool AllowStay { get; private set; }

        /// <summary>
        /// The music loop played while the window is open (null: the music goes on).
        /// </summary>
        public string Music { get; private set; }

        public string Sound { get; private set; }

        public bool RecordInBreadcrumb { get; private set; }

        public bool IgnoreMessageMode { get; private set; }

        public bool HideRightContainer { get; private set; }

        public bool Cancellable { get; private set; }

        /// <summary>
        /// Whether the window is shown with the advisor.
        /// </summary>
        public bool ShowAdvisor
        {
            get { return (Mode & WindowMode.ShowAdvisor) != 0; }
        }

        /// <summary>
        /// Whether an open context menu is closed by this navigation.
        /// </summary>
        public bool HideContextMenu { get; set; } = true;

        /// <summary>
        /// The window shown for this navigation, set by the navigator.
        /// </summary>
        public BaseWindow WindowInstance { get; set; }
    }
}

using System;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    /// <summary>
    /// The states of the game in which popups are held back (the popup manager's flags), and, on a popup's data, the
    /// states in which that popup may still be shown. With no state flag set (<see cref="Default"/>) every popup is shown;
    /// otherwise a popup is shown only if its flags share one of the set states.
    /// </summary>
    [Flags]
    public enum PopupFlag
    {
        Default = 0,
        LoadingScreen = 1,
        NotDefaultInputMode = 2,
        ForeignPark = 4,
        CanBeShownInForeignPark = ForeignPark,
        HideEveryWhere = 8
    }
}

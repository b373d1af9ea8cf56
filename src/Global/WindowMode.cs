using System;

/// <summary>
/// What is shown around a window or popup: the modal overlay behind it, the balance bar above it, the advisor.
/// </summary>
[Flags]
public enum WindowMode
{
    None = 0,
    ShowOverlay = 1,
    ShowBalance = 2,
    ShowAdvisor = 4
}

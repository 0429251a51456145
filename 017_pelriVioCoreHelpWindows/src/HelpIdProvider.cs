/*
 * Attaches an inheritable HelpId number to WPF elements. Setting it also sets the element's
 * automation id, and on a window it adds the title-bar help button once the window has a handle.
 * When that button is clicked, a message hook reads the window's HelpId and asks the located help
 * manager to open that topic.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Interop;
using pelriVio.Core.DependencyInjection;
using static pelriVio.Core.Common.Windows.Native.User32;

namespace pelriVio.Core.Help.Windows;

/// <summary>
/// Represents an attached property that determines whether to display a context-sensitive
/// help button in the <see cref="Window"/>'s title bar, and its associated HelpID value.
/// </summary>
public static class HelpIdProvider
{
    public static readonly DependencyProperty HelpIdProperty =
        DependencyProperty.RegisterAttached("HelpId", typeof(UInt32), typeof(HelpIdProvider),
            new FrameworkPropertyMetadata(0U, FrameworkPropertyMetadataOptions.Inherits, OnHelpIdPropertyChanged));

    public static UInt32 GetHelpId(DependencyObject d) =>
        d is not null ? (UInt32)d.GetValue(HelpIdProperty) : 0;

    public static void SetHelpId(DependencyObject d, UInt32 value) => d.SetValue(HelpIdProperty, value);

    private static void OnHelpIdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Set the Dependency Object Automation Id.
        if (d is not null)
        {
            // For example, HelpId 42 gives the automation id "HelpID_42".
            d.SetValue(AutomationProperties.AutomationIdProperty, "HelpID_" + e.NewValue);
        }

        if (d is Window w)
        {
            // A window that has not loaded may have no handle yet, so adding the button waits for
            // Loaded.
            if (!w.IsLoaded)
            {
                w.Loaded += OnWindowLoaded;
            }
            else
            {
                AddContextHelpButton(w);
            }
        }
    }

    private static void AddContextHelpButton(Window w)
    {
        var hwnd = new WindowInteropHelper(w).Handle;

        // With a zero HelpId, the style and hook are left unchanged.
        if ((UInt32)w.GetValue(HelpIdProperty) != 0)
        {
            // Note: WM_SYSCOMMAND + SC_CONTEXTHELP requires the hosted window to have the WS_EX_CONTEXTHELP style.
            SetWindowLong(hwnd, GWL_EXSTYLE, GetWindowLong(hwnd, GWL_EXSTYLE) | WS_EX_CONTEXTHELP);
            (PresentationSource.FromVisual(w) as HwndSource)?.AddHook(HelpHook);
        }
    }

    private static IntPtr HelpHook(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
    {
        // The low four bits of wParam are used by the system, so they are masked off before
        // comparing with SC_CONTEXTHELP.
        if (msg == WM_SYSCOMMAND && ((Int32)wParam & 0xFFF0) == SC_CONTEXTHELP)
        {
            if (HwndSource.FromHwnd(hwnd)?.RootVisual is Window w)
            {
                var helpId = GetHelpId(w);

                if (helpId != 0)
                {
                    var provider = Locator.Instance.GetExportedValue<IHelpManager>();

                    provider.OpenHelpTopic(helpId);
                    // Marks the message handled, so no later handler processes it.
                    handled = true;
                }
            }
        }

        return IntPtr.Zero;
    }

    /// <summary>
    /// Kept in a field so that this same delegate instance can be removed again after it runs.
    /// </summary>
    private static readonly RoutedEventHandler OnWindowLoaded = (s, e) =>
    {
        if (s is Window w)
        {
            AddContextHelpButton(w);
            // Unsubscribes so that a later Loaded event does not add a second hook.
            w.Loaded -= OnWindowLoaded;
        }
    };
}

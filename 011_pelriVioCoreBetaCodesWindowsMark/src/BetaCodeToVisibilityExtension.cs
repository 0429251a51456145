/*
 * A WPF markup extension that shows or collapses an element depending on a beta code check, and
 * re-applies the result whenever the beta code service raises its change event. The constructor
 * subscribes to that event. ProvideValue records the target element and property, ties the
 * extension's lifetime to that element, and returns the first result. Later events recompute the
 * result and write it straight onto the recorded property.
 */
using System;
using System.Runtime.CompilerServices;
using System.Waf;
using System.Windows;
using System.Windows.Markup;

namespace pelriVio.Core.BetaCodes.Windows.Markup;

[MarkupExtensionReturnType(typeof(Visibility))]
public sealed class BetaCodeToVisibilityExtension : MarkupExtension
{
    private DependencyObject? targetObject_;
    private DependencyProperty? targetProperty_;

    /// <summary>
    /// Each target element keeps its extensions alive, as the service holds them only weakly.
    /// </summary>
    private static readonly ConditionalWeakTable<DependencyObject, List<BetaCodeToVisibilityExtension>> targetExtensions_ = new();

    public bool ReadyForTesting { get; set; } = false;
    public bool Inverse         { get; set; } = false;
    
    public BetaCodeToVisibilityExtension()
    {
        AddBetaCodesChangedEventHandler();
    }
    
    /// <summary>
    /// The service's event holds this instance weakly, so it is collected with its target element;
    /// failures while the locator is torn down are swallowed.
    /// </summary>
    ~BetaCodeToVisibilityExtension()
    {
		RemoveBetaCodesChangedEventHandler();
	}

    public string BetaCode { get; set; }

    public override object? ProvideValue(IServiceProvider serviceProvider)
    {
        // In design mode the service is never consulted, and the constructor has not subscribed
        // either, so the element stays visible.
        if (WafConfiguration.IsInDesignMode)
            return Visibility.Visible;

		var valueTarget = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
		// If the target is not a DependencyObject, the first value is returned but later changes
		// have nowhere to be written.
		targetObject_ = valueTarget!.TargetObject as DependencyObject;
		targetProperty_ = valueTarget!.TargetProperty as DependencyProperty;
		if (targetObject_ != null)
			targetExtensions_.GetOrCreateValue(targetObject_).Add(this);

        return GetVisibility();
    }
    
    private Visibility GetVisibility()
    {
        // ReadyForTesting switches to the CheckRFT rule instead of Check.
        var result = ReadyForTesting
            ? BetaCodeCheck.CheckRFT(new BetaCode(this.BetaCode))
            : BetaCodeCheck.Check(new BetaCode(this.BetaCode));
        
        // Inverse flips the outcome: a passing check with Inverse set gives Collapsed.
        if (Inverse)
            result = !result;

        return (result ? Visibility.Visible : Visibility.Collapsed);
    }
    
    private void AddBetaCodesChangedEventHandler()
    {
        if (!WafConfiguration.IsInDesignMode)
        {
            var betaCodeService = pelriVio.Core.DependencyInjection.Locator.Instance.GetExportedValue<IBetaCodeService>();
            // Without a registered service there is no subscription, so the value is computed once
            // and never refreshed.
            if (betaCodeService != null)
                WeakEventManager<IBetaCodeService, EventArgs>.AddHandler(betaCodeService, nameof(IBetaCodeService.BetaCodesChanged), OnBetaCodesChanged);
        }
    }
    
    private void RemoveBetaCodesChangedEventHandler()
    {
        if (!WafConfiguration.IsInDesignMode)
        {
            try
            {
                var betaCodeService = pelriVio.Core.DependencyInjection.Locator.Instance.GetExportedValue<IBetaCodeService>();
				if (betaCodeService != null)
					WeakEventManager<IBetaCodeService, EventArgs>.RemoveHandler(betaCodeService, nameof(IBetaCodeService.BetaCodesChanged), OnBetaCodesChanged);
			}
            catch { }
        }
    }
    
    private void OnBetaCodesChanged(object? sender, EventArgs e)
    {
        var visibility = GetVisibility();
		// SetValue writes a local value onto the recorded property, so the element follows the
		// latest service state.
		targetObject_?.SetValue(targetProperty_, visibility);
	}
}

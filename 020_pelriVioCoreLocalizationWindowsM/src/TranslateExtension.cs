/*
 * At runtime, turns a translation key in XAML into a one-way binding to a TranslationString built
 * from the key, the assembly of the XAML root object and the languages and translation services
 * taken from Locator. In design mode it returns the key with any leading "@...@" segment removed.
 * Without a root object provider it returns the raw key.
 */
using System;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Data;
using System.Waf;
using System.Xaml;
using pelriVio.Core.DependencyInjection;

namespace pelriVio.Core.Localization.Windows.Markup;

[MarkupExtensionReturnType(typeof(string))]
public class TranslateExtension(string key) : MarkupExtension
{
    public string Prefix { private get; set; } = string.Empty;

    public string Suffix { private get; set; } = string.Empty;

    public string Key { private get; set; } = key;

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        if (WafConfiguration.IsInDesignMode)
        {
            if (Key?.StartsWith("@", StringComparison.Ordinal) == true)
            {
                // The search starts at index 1 so the leading "@" is skipped: for "@A@Hello" end
                // is 2 and Key becomes "Hello". A key with no second "@" is left as it is.
                int end = Key.IndexOf("@", 1, StringComparison.Ordinal);
                if (end > 0)
                    Key = Key[(end + 1)..];
            }
            return Key;
        }

        IRootObjectProvider? root = serviceProvider.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider;
        if (root == null)
            return Key;

        object rootObject = root.RootObject;
        // The root object's assembly goes to Translate together with the key.
        Assembly assembly = rootObject.GetType().Assembly;
        var languagesManager = Locator.Instance.GetExportedValue<ILanguagesManager>();
        var translationService = Locator.Instance.GetExportedValue<ITranslationService>();
        var translation = new TranslationString(languagesManager, translationService, Key, assembly)
        {
            Prefix = Prefix,
            Suffix = Suffix
        };
        var binding = new Binding(nameof(TranslationString.Value))
        {
            Source = translation,
            Mode = BindingMode.OneWay,
            FallbackValue = Prefix + Key + Suffix
        };
        // Returns the binding's provided value rather than the Binding object, so the target
        // property gets a live one-way binding.
        return binding.ProvideValue(serviceProvider);
    }
}

using System.Reflection;

namespace pelriVio.Core.Localization;

/// <summary>
/// Translation entry point. The overloads without an Assembly resolve translations without an
/// explicit caller.
/// </summary>
public interface ITranslationService
{
    /// <summary>
    /// Translates text.
    /// </summary>
    string Translate(string text);

    /// <summary>
    /// Translates text using the <see cref="Assembly"/> from which is was called form.
    /// </summary>
    string Translate(string text, Assembly callingAssembly);

    /// <summary>
    /// Translates the text using a <see cref="string.Format(string?, object?[])"/> format
    /// and <paramref name="args"/>.
    /// </summary>
    /// <param name="formatText"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    string Translate(string formatText, params object[] args);

    /// <summary>
    /// Translates the text using a <see cref="string.Format(string?, object?[])"/> format
    /// and <paramref name="args"/>.
    /// </summary>
    /// <param name="formatText"></param>
    /// <param name="callingAssembly"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    string Translate(string formatText, Assembly callingAssembly, params object[] args);
}

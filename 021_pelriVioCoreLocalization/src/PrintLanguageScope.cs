/*
 * Switches the manager's display language to its print language on construction and calls
 * ResetDisplayLanguage on disposal, scoping the change to a using block.
 */
using System;

namespace pelriVio.Core.Localization
{
    public sealed class PrintLanguageScope : IDisposable
    {
        private readonly ILanguagesManager languagesManager_;

        public PrintLanguageScope(ILanguagesManager languagesManager)
        {
            languagesManager_ = languagesManager;
            var printLanguage = languagesManager_.GetPrintLanguage();
            languagesManager_.ChangeDisplayLanguage(printLanguage);
        }

        public void Dispose() => languagesManager_.ResetDisplayLanguage();
    }
}

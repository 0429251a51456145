/*
 * Forwards plain and RFT beta code checks to one checker obtained from the dependency locator.
 */
using pelriVio.Core.DependencyInjection;
using System;

namespace pelriVio.Core.BetaCodes
{
    public static class BetaCodeCheck
    {
        /// <summary>
        /// The locator is queried when this class initializes, but the checker itself is created
        /// only on the first check.
        /// </summary>
        private static readonly Lazy<IBetaCodeChecker> LazyBetaCodeChecker = Locator.Instance.GetExport<IBetaCodeChecker>();

        private static IBetaCodeChecker BetaCodeChecker => LazyBetaCodeChecker.Value;

        public static bool Check(BetaCode betaCode) => BetaCodeChecker.Check(betaCode);
        public static bool CheckRFT(BetaCode betaCode) => BetaCodeChecker.CheckRft(betaCode);
    }
}

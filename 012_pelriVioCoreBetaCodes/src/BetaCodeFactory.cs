/*
 * Provides short _B helpers so callers can build a BetaCode from a string.
 */
using pelriVio.Core.Common;

namespace pelriVio.Core.BetaCodes
{
    public static class BetaCodeFactory
    {
        public static BetaCode _B(string betaCode) => new(betaCode);
        public static BetaCode _B(string betaCode, string description) => new(betaCode);
    }
}

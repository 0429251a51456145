/*
 * Compares beta codes by their Value strings alone, using a chosen string comparer, so codes can
 * key sets and dictionaries by text.
 */
using pelriVio.Core.Common.Guards;
using System;
using System.Collections.Generic;

namespace pelriVio.Core.BetaCodes
{
    public sealed class BetaCodeComparer : IEqualityComparer<BetaCode>
    {
        private readonly StringComparer stringComparer_;

        private BetaCodeComparer(StringComparer stringComparer)
        {
            Guard.Against.Null(stringComparer, nameof(stringComparer));
            stringComparer_ = stringComparer;
        }

        /// <summary>
        /// Because of the null-conditional access, two null codes are equal and a null code never
        /// equals one with a value.
        /// </summary>
        public bool Equals(BetaCode x, BetaCode y) => stringComparer_.Equals(x?.Value, y?.Value);

        public int GetHashCode(BetaCode obj) => stringComparer_.GetHashCode(obj.Value);

        /// <summary>
        /// The default ignores case under the invariant culture, so "ab1" and "AB1" are equal.
        /// </summary>
        public static BetaCodeComparer Create() => new BetaCodeComparer(StringComparer.InvariantCultureIgnoreCase);

        public static BetaCodeComparer Create(StringComparer stringComparer) => new BetaCodeComparer(stringComparer);
    }
}

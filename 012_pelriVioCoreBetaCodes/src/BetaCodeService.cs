using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace pelriVio.Core.BetaCodes
{
    /// <summary>
    /// Keeps the beta codes that are active in this session.
    /// </summary>
    [Export(typeof(IBetaCodeService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class BetaCodeService : IBetaCodeService
    {
        private IReadOnlyCollection<BetaCode> betaCodes_ = Array.Empty<BetaCode>();

        public event EventHandler<EventArgs> BetaCodesChanged;

        public void SetBetaCodes(IReadOnlyCollection<BetaCode> betaCodes)
        {
            betaCodes_ = new HashSet<BetaCode>(betaCodes ?? Array.Empty<BetaCode>(), BetaCodeComparer.Create());
            BetaCodesChanged?.Invoke(this, EventArgs.Empty);
        }

        public IReadOnlyCollection<BetaCode> GetBetaCodes() => betaCodes_;
    }

    /// <summary>
    /// Check: the code is active. CheckRft: the code is active as ready for testing, i.e. its
    /// "_RFT" variant is among the active codes.
    /// </summary>
    [Export(typeof(IBetaCodeChecker))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class BetaCodeChecker : IBetaCodeChecker
    {
        public const string ReadyForTestingSuffix = "_RFT";

        private readonly IBetaCodeService betaCodeService_;

        [ImportingConstructor]
        public BetaCodeChecker(IBetaCodeService betaCodeService)
        {
            betaCodeService_ = betaCodeService;
        }

        public bool Check(BetaCode betaCode) => betaCodeService_.GetBetaCodes().Contains(betaCode, BetaCodeComparer.Create());

        public bool CheckRft(BetaCode betaCode) => Check(new BetaCode(betaCode.Value + ReadyForTestingSuffix));
    }
}

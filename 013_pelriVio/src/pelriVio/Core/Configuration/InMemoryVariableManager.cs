using System;
using System.ComponentModel.Composition;

namespace pelriVio.Core.Configuration
{
    /// <summary>
    /// InMemoryVariableManager class
    /// </summary>
    [Export(typeof(IInMemoryVariableManager))]
    public sealed class InMemoryVariableManager : VariableManagerCore, IInMemoryVariableManager
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InMemoryVariableManager" /> class.
        /// </summary>
        private InMemoryVariableManager()
            : base(VariableType.Memory)
        {
        } 
    }
}

/*
 * Exports the store selected by type 1 as IInMemoryVariableManager; all value handling comes from
 * VariableManagerCore.
 */
using System.ComponentModel.Composition;

namespace pelriVio.Core.Configuration
{
    [Export(typeof(IInMemoryVariableManager))]
    public sealed class InMemoryVariableManager : VariableManagerCore, IInMemoryVariableManager
    {
        private InMemoryVariableManager() :
            base(1)
        {

        }
    }
}

/*
 * Exports IProductEnvironmentService through MEF; the class adds no members.
 */
using System.ComponentModel.Composition;

namespace pelriVio.Core.Configuration
{
    [Export(typeof(IProductEnvironmentService))]
    public sealed class ProductEnvironmentService : IProductEnvironmentService
    {
    }
}

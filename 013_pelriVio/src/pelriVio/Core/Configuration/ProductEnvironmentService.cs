using System.ComponentModel.Composition;

namespace pelriVio.Core.Configuration
{
    /// <summary>
    /// ProductEnvironmentService class
    /// </summary>
    [Export(typeof(IProductEnvironmentService))]
    public sealed class ProductEnvironmentService : IProductEnvironmentService
    {

    }
}

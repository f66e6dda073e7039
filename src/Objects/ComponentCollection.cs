using System.Collections.Generic;

namespace Belrezo.Licensing.Objects
{
    /// <summary>
    /// The components of a licence.
    /// </summary>
    public class ComponentCollection : List<Component>
    {
    }
}

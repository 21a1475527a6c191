using System.Collections.Generic;
using System.Linq;

internal static class ay
{
    /// <summary>
    /// The one element of the list
    /// </summary>
    public static T aiy<T>(List<T> list)
    {
        return list.Single();
    }
}

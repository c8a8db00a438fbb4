/*
 * Looks up an external resource for a given type.
 */
#region Using Directives

using System;

#endregion

namespace DortaTor.Common
{
    public interface IExternalResourceProvider
    {
        IExternalResource GetExternalResource(Type resourceType);
    }
}

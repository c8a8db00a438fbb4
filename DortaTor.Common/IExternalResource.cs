/*
 * A displayable item that points to a resource at a URI.
 */
#region Using Directives

using System;

#endregion

namespace DortaTor.Common
{
    public interface IExternalResource : IDisplayInfo
    {
        Uri ResourceUri { get; }
    }
}

/*
 * The name and description that a type exposes for display.
 */
#region Using Directives


#endregion

namespace DortaTor.Common
{
    public interface IDisplayInfo
    {
        #region Interface Properties

        string Name { get; }

        string Description { get; }

        #endregion
    }
}

using UnityEngine;

namespace Dorteria.UnityEngine.UI.Ext
{
    /// <summary>
    /// Owner of a recycling list (DynamicScrollRect / DynamicScrollRectVertical). When a list object scrolls out
    /// of view it is moved to the row that comes into view, and the owner fills it with the data of that index.
    /// </summary>
    public interface IEventDynamicScrollRect
    {
        /// <summary>
        /// Fills replaceObj with the data at index and returns the object to show there,
        /// or null when there is nothing at that index (the object is hidden).
        /// </summary>
        GameObject GetReplaceObject(GameObject replaceObj, int index);
    }
}

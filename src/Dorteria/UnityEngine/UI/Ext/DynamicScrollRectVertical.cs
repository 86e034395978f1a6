namespace Dorteria.UnityEngine.UI.Ext
{
    /// <summary>
    /// A DynamicScrollRect whose rows always run top to bottom.
    /// </summary>
    public class DynamicScrollRectVertical : DynamicScrollRect
    {
        /// <summary>
        /// Always true, so this list never lays its rows out horizontally.
        /// </summary>
        protected override bool IsVerticalList
        {
            get { return true; }
        }
    }
}

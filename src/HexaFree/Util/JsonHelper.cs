namespace HexaFree.Util
{
    /// <summary>
    /// Reads a JSON array with JsonUtility, which only reads objects: the game's JsonHelper wraps the array.
    /// </summary>
    public static class JsonHelper
    {
        public static T[] FromJson<T>(string json)
        {
            return global::JsonHelper.FromJson<T>(json);
        }
    }
}

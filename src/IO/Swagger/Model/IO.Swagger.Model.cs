namespace IO.Swagger.Model
{
    /// <summary>
    /// The item-use kinds as the server API model names them: the same values as the game's ITEM_USE_HISTORY_TYPE.
    /// </summary>
    public static class ITEM_USE_HISTORY_TYPE
    {
        /// <summary>
        /// Same underlying enum value, so both names compare equal and cast to 5.
        /// </summary>
        public const global::ITEM_USE_HISTORY_TYPE MOVE_PACK = global::ITEM_USE_HISTORY_TYPE.MOVE_PACK;
    }
}

/// <summary>
/// Where a server tutorial (TutorialInfo_Json.location) is shown. Location 0 is the board in game.
/// </summary>
public enum TutorialLocation
{
    /// <summary>
    /// Only location 0 is read by TutorialManager's in-game lists.
    /// </summary>
    GAME_START_BUTTON_POPUP = 1,    // the level start popup, on its boosters
}

/// <summary>
/// An app event waiting in FacebookManager's queue.
/// </summary>
public class AppEventData
{
}

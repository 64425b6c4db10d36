/// <summary>
/// Layout constants for ModalManager.AddModal. The one-button layout is what the single-callback
/// AddModal overload shows; the value is passed where AddModal takes its priority, so it is the
/// normal priority.
/// </summary>
public static class ModalLayout
{
    public const int ONE_BUTTON = ModalManager.NormalPriority;
}

/// <summary>
/// Six callbacks for dialogue start and end and for each line's fade in and out; the two fade calls
/// carry a speed.
/// </summary>
public interface MQiDialogueListener
{
    void DialogueHasStarted();
    void DialogueHasEnded();
    void DialogueLineBeingShown(float fadeInSpeed);
    void DialogueLineIsFullyVisible();
    void DialogueLineBeingHidden(float fadeOutSpeed);
    void DialogueLineNoLongerVisible();
}

using System.Collections.Generic;
using UnityEngine;

// Passes on the frames the stories reach: each story controller posts its frame names here,
// and TriggerByFrame transition conditions of other stories observe them.
public class MQSBStoryManager : MonoBehaviour
{
    public enum StoryID
    {
        None,
        MovingIn
    }

    static MQSBStoryManager _instance;

    TTEventManager<StoryID> _eventManager = new TTEventManager<StoryID>();
    Dictionary<StoryID, string> _lastFrameNames = new Dictionary<StoryID, string>();

    public static MQSBStoryManager instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        _instance = this;
    }

    public void RegisterObserver(StoryID story, System.Action<StoryID> func)
    {
        _eventManager.RegisterObserver(story, func);
    }

    public void RemoveObserver(StoryID story, System.Action<StoryID> func)
    {
        _eventManager.RemoveObserver(story, func);
    }

    // The name of the frame the story posted last (null if it has posted none)
    public string GetLastFrameName(StoryID story)
    {
        string frameName;
        _lastFrameNames.TryGetValue(story, out frameName);
        return frameName;
    }

    public void PostFrameEvent(StoryID story, string frameName)
    {
        _lastFrameNames[story] = frameName;
        _eventManager.NotifyObserversOfEvent(story);
    }
}

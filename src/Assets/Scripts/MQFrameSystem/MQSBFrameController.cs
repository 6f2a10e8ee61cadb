/*
 * Drives a story as an ordered list of MQSBFrame objects, with _currentFrame selecting the one in
 * effect. Entering a frame runs a coroutine that first realigns proxy holders with their inventory
 * items and restores the frame's diffs. In play mode it then plays the frame's dialog, starts its
 * transition condition monitors, tells FrameStarted observers and invokes its start-of-frame
 * methods. When conditions are met, either the end-of-frame methods run or NextFrame advances, and
 * stepping past the last frame raises AllFramesEnded. _updateOrRefreshInProgress stops a second
 * restore from starting while one is running, and the editing methods insert or remove frames
 * around _currentFrame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Assertions;
using MQSBStoryIDExtensions;
using UnityEngine.Events;

/// <summary>
/// UnityEvent that passes an MQSBFrameController to its listeners; marked Serializable so it can be
/// set up in the inspector.
/// </summary>
[Serializable]
public class ControllerEvent : UnityEvent<MQSBFrameController>
{
}

[Serializable]
[ExecuteInEditMode]
public class MQSBFrameController : MonoBehaviour
{
    /// <summary>
    /// Notifications sent to observers registered through RegisterObserver or RegisterAllObserver.
    /// </summary>
    public enum Event
    {
        FrameStarted,
        DialogStarted,
        DialogFinished,
        AllFramesEnded
    }

    public MQSBStoryManager.StoryID _storyID;
    public string _Name = string.Empty;

    [SerializeField]
    List<MQSBFrame> _frames = new List<MQSBFrame>(0);
    /// <summary>
    /// Index into _frames; -1 means none is selected, and after the last frame NextFrame leaves it
    /// equal to _frames.Count.
    /// </summary>
    [SerializeField]
    int _currentFrame = -1;    
    /// <summary>
    /// Set while end-of-frame methods run after conditions are met; NextFrame clears it.
    /// </summary>
    bool _waitForScript;

    /// <summary>
    /// Frame whose condition groups are being monitored, or -1 before any.
    /// </summary>
    int _monitoringFrame = -1;
    /// <summary>
    /// Set once the story runs past its last frame or is forced to finish; nothing in this class
    /// clears it, so later NextFrame calls do nothing.
    /// </summary>
    bool _ended;

    /// <summary>
    /// Guards the restore coroutines, so a second RestoreCurrentFrame or SetFrameIndex call is
    /// dropped, not queued, while one is running.
    /// </summary>
    bool _updateOrRefreshInProgress;
    public bool updateIsInProgress { get { return _updateOrRefreshInProgress; } }

    TTEventManager<Event> _eventManager = new TTEventManager<Event>();

    public void RegisterObserver(Event eventType, System.Action<Event> func)
    {
        _eventManager.RegisterObserver(eventType, func);
    }

    public void RegisterAllObserver(System.Action<Event> func)
    {
        _eventManager.RegisterAllObserver(func);
    }

    public void RemoveObserver(Event eventType, System.Action<Event> func)
    {
        _eventManager.RemoveObserver(eventType, func);
    }

    public void RemoveAllObserver(System.Action<Event> func)
    {
        _eventManager.RemoveAllObserver(func);
    }

    /// <summary>
    /// Start also runs in edit mode because of ExecuteInEditMode, so the restore is limited to play
    /// mode and only happens if the house is already loaded.
    /// </summary>
    void Start()
    {
        if (Application.isPlaying && MQGameManager.instance.houseLoaded)
        {
            RestoreCurrentFrame();
        }
    }

    /// <summary>
    /// Names frame 0 "Initial" and frame 1 "Started", and clears frame 2's name if it is still
    /// "Started", which happens when a frame is placed in front of it. The cases fall through with
    /// goto: with 3 or more frames all three steps run, with 2 frames the last two run, and with 1
    /// frame only frame 0 is named.
    /// </summary>
    void ResetDefaultFrameNames()
    {
        var min = Mathf.Min(_frames.Count, 3);

        switch (min)
        {
            case 3:
                if (_frames[2]._frameName.CompareTo("Started") == 0)
                {
                    _frames[2]._frameName = string.Empty;
                }
                goto case 2;

            case 2:
                _frames[1]._frameName = "Started";
                goto case 1;

            case 1:
                _frames[0]._frameName = "Initial";
                break;

            default: break;
        }
    }

    /// <summary>
    /// Editor-only. When the last frame is selected, the new frame is appended; otherwise it goes
    /// straight after the current one. Either way it becomes the current frame; e.g. with 4 frames
    /// and frame 1 selected, it is inserted at 2 and _currentFrame becomes 2.
    /// </summary>
    public void AddFrame()
    {
        if (Application.isPlaying)
        {
            Debug.LogError("AddFrame not allowed at runtime");
            return;
        }

        var newFrame = new MQSBFrame();

        if (_currentFrame == _frames.Count - 1)
        {
            _frames.Add(newFrame);
            _currentFrame = _frames.Count - 1; //The count is incremented when we add, so we need to -1
        }
        else
        {
            _frames.Insert(++_currentFrame, newFrame);
        }

        newFrame._frameIndex = _currentFrame;

        var toEditorRestore = _frames[_currentFrame];
        toEditorRestore.RestoreFrame();

        ResetDefaultFrameNames();
    }

    /// <summary>
    /// Puts a new frame at the current index, pushing the current frame and later ones up by one,
    /// so _currentFrame now points at the new frame; the preceding frame is then restored. Refused
    /// for frame 0 and when nothing is selected.
    /// </summary>
    public void InsertFrame()
    {
        if (_currentFrame <= 0)
        {
            Debug.LogWarning("Cannot currently insert on Frame 0");
            return;
        }

        var newFrame = new MQSBFrame();

        _frames.Insert(_currentFrame, newFrame);
        var previousFrame = _frames[_currentFrame - 1];
        previousFrame.RestoreFrame();

        ResetDefaultFrameNames();
    }

    /// <summary>
    /// Editor-only, and frame 0 is never deleted. The current frame is removed and the selection
    /// moves back one; e.g. deleting frame 3 selects frame 2, which is then restored.
    /// </summary>
    public void DeleteCurrentFrame()
    {
        if (Application.isPlaying)
        {
            Debug.LogError("DeleteCurrentFrame not allowed at runtime");
            return;
        }

        if (_currentFrame == 0) return;
        _frames.RemoveAt(_currentFrame--);
        RestoreCurrentFrame();
    }

    /// <summary>
    /// Starts the restore only if none is in progress; the flag is cleared inside
    /// RestoreCurrentFrameCoroutine.
    /// </summary>
    public void RestoreCurrentFrame()
    {
        if (!_updateOrRefreshInProgress)
        {
            _updateOrRefreshInProgress = true;
            StartCoroutineEditorBlock(RestoreCurrentFrameCoroutine());
        }
    }

    /// <summary>
    /// Proxy data is refreshed before restoring, so the frame's diffs apply to up-to-date objects.
    /// The progress flag is cleared before the play-mode steps, so a NextFrame called from dialog,
    /// conditions or start-of-frame methods can start its own restore.
    /// </summary>
    IEnumerator RestoreCurrentFrameCoroutine()
    {
        yield return RefreshProxyDataCoroutine();

        var toEditorRestore = _frames[_currentFrame];
        toEditorRestore.RestoreFrame();

        _updateOrRefreshInProgress = false;

        if (Application.isPlaying)
        {
            PlayDialogForCurrentFrame();

            MonitorConditionsForCurrentFrame();

            _eventManager.NotifyObserversOfEvent(Event.FrameStarted);

            InvokeStartOfFrame();

        }
    }

    /// <summary>
    /// Indexes directly, so with nothing selected (-1) or after the story has ended it throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public MQSBFrame GetCurrentFrame()
    {
        return _frames[_currentFrame];
    }

    /// <summary>
    /// True once NextFrame has moved past the last frame.
    /// </summary>
    public bool HasFinished()
    {
        return _currentFrame >= _frames.Count;
    }

    /// <summary>
    /// Returns null for an out-of-range index, and "Frame n" when the stored name is null or only
    /// whitespace.
    /// </summary>
    public string GetFrameName(int index)
    {
        if (index < 0 || index >= _frames.Count)
        {
            return null;
        }

        string name = _frames[index]._frameName;
        if (name == null || name.Trim() == string.Empty)
        {
            name = "Frame " + index;
        }
        return name;
    }

    public string GetCurrentFrameName()
    {
        return GetFrameName(_currentFrame);
    }

    /// <summary>
    /// When nothing is selected, this logs, selects frame 0 and returns 0, so it changes state as a
    /// side effect.
    /// </summary>
    public int GetCurrentFrameIndex()
    {
        if (_currentFrame == -1)
        {
            Debug.LogError("No current frame selected! Defaulting to first");
            _currentFrame = 0;
            return 0;
        }
        return _currentFrame;
    }

    /// <summary>
    /// Out-of-range indices are ignored; force starts the jump even while another restore or jump
    /// is in progress.
    /// </summary>
    public void SetFrameIndex(int index, bool force = false)
    {
        if (index < 0 || index >= _frames.Count)
        {
            return;
        }

        if (!_updateOrRefreshInProgress || force)
        {
            _updateOrRefreshInProgress = true;
            StartCoroutineEditorBlock(SetFrameIndexCoroutine(index));
        }
    }

    /// <summary>
    /// Frames are cumulative diffs, so every frame from 0 up to index - 1 is restored in order
    /// before the target; e.g. index 3 restores frames 0, 1 and 2, then frame 3 through
    /// RestoreCurrentFrameCoroutine. _currentFrame is set before the proxy refresh so that, in the
    /// editor, proxy clones are restored to their nearest change before the target frame.
    /// </summary>
    IEnumerator SetFrameIndexCoroutine(int index)
    {
        int fromFrame = 0;
        _currentFrame = index;
        yield return RefreshProxyDataCoroutine();

        for (int i = fromFrame; i < index; ++i)
        {
            _frames[i].RestoreFrame();
        }

        _currentFrame = index;
        // Yielding the returned Coroutine waits for the full frame restore before the progress
        // flag is cleared.
        yield return StartCoroutineEditorBlock(RestoreCurrentFrameCoroutine());
        _updateOrRefreshInProgress = false;
    }

    /// <summary>
    /// Advances one frame and, when a story ID is set, posts the frame's name to the story manager.
    /// Past the last frame it ends the story instead of restoring; e.g. with 5 frames and frame 4
    /// current, _currentFrame becomes 5, the name falls back to "Frame 5" and AllFramesEnded is
    /// sent.
    /// </summary>
    public void NextFrame()
    {
        _waitForScript = false; //make sure not to wait any more!!!

        if (_ended)
        {
            return;
        }

        _currentFrame++;
        string frameName = _currentFrame < _frames.Count ? _frames[_currentFrame]._frameName : null;
        if (frameName == null || frameName.Length == 0)
        {
            frameName = "Frame " + _currentFrame;
        }
        Debug.LogFormat("MQSBFrameController.NextFrame, Story: {0}, Frame: {1}", _storyID, frameName);

        if (_currentFrame > _frames.Count - 1)
        {
            OnStoryFramesEnded();
        }
        else
        {
            RestoreCurrentFrame();
        }

        if (_storyID != MQSBStoryManager.StoryID.None)
        {
            MQSBStoryManager.instance.PostFrameEvent(_storyID, frameName);
        }
    }

    public int GetTotalFrames()
    {
        return _frames.Count;
    }

    /// <summary>
    /// Walks back from the frame before frame and returns the first dialog asset found. Returns
    /// null for frame 0, when no earlier frame has an asset, and when frame is not in the list,
    /// since IndexOf gives -1 and the loop would start at -2.
    /// </summary>
    public TextAsset FindMostRecentDialogAssetPriorToFrame(MQSBFrame frame)
    {
        int frameIndex = _frames.IndexOf(frame);

        if (frameIndex == 0)
        {
            return null;
        }

        for (int i = frameIndex - 1; i >= 0; --i)
        {
            MQSBFrame checkFrame = _frames[i];
            TextAsset asset = checkFrame._dialogAsset;
            if (asset != null)
            {
                return asset;
            }
        }

        return null;
    }

    /// <summary>
    /// Nearest frame strictly before frameIndex that has an entry for obj, or null; its data is the
    /// state obj had before frameIndex.
    /// </summary>
    MQSBFrame FindPrevFrameChangeForObject(GameObject obj, int frameIndex)
    {
        for (int i = frameIndex - 1; i >= 0; --i)
        {
            MQSBFrame frame = _frames[i];
            if (frame.DoesObjectExistInFrame(obj))
            {
                return frame;
            }
        }

        return null;
    }

    /// <summary>
    /// Every later frame with an entry for obj, in ascending order; empty when there are none.
    /// </summary>
    public MQSBFrame[] FindFutureFrameChangeForObject(GameObject obj, int frameIndex)
    {
        List<MQSBFrame> frames = new List<MQSBFrame>();
        for (int i = frameIndex + 1; i < _frames.Count; ++i)
        {
            MQSBFrame frame = _frames[i];
            if (frame.DoesObjectExistInFrame(obj))
            {
                frames.Add(frame);
            }
        }

        return frames.ToArray();
    }

    /// <summary>
    /// For each proxy holder under this object that has a clone and an item key, finds the
    /// inventory item, loading its sub-scene if needed, and moves the holder to the item's parent's
    /// position, rotation and local scale. In the editor it also pushes the item's data through
    /// every frame and restores the clone; in play mode updateObjects is forced off.
    /// </summary>
    IEnumerator RefreshProxyDataCoroutine(bool updateObjects = true)
    {
        if (Application.isPlaying)
        {
            updateObjects = false;
        }

        MQSBProxyObject[] proxies = GetComponentsInChildren<MQSBProxyObject>();
        foreach (MQSBProxyObject proxyObjectParent in proxies)
        {
            GameObject proxyCloneObj = proxyObjectParent._proxyObjectClone;
            if (proxyCloneObj == null || proxyObjectParent._itemKey == null || proxyObjectParent._itemKey.Length == 0)
            {
                continue;
            }
            MQItem item = MQInventory.instance.GetItemByKey(proxyObjectParent._itemKey);
            if (item == null)
            {
                //If someone has decided to place one of these in the scene
                //directly instead of in the sub scene, try to load it automatically
                if (Application.isPlaying)
                {
                    Debug.LogError("Failed to find Proxy item \"" + proxyObjectParent._itemKey + "\". Attempting to load scene automatically. This is not desired behaviour and the missing MQItem should be fixed.");
                }
                string scenePath = proxyObjectParent._itemScene;
                if (scenePath == null || scenePath.Length == 0)
                {
                    Debug.LogError("Unable to refresh proxy data for object \"" + proxyObjectParent._itemKey + "\" because no scene path is stored. Please open the Proxy Object in the Inspector and update it then retry.");
                    continue;
                }

                var subScene = TTSubScene.GetSubSceneByPath(scenePath);

                if (subScene == null)
                {
                    continue;
                }

                // Additive loading happens only in play mode; in the editor it just waits a frame
                // and looks the item up again, skipping the proxy if the item is still missing.
                if (Application.isPlaying)
                {
                    yield return subScene.LoadAdditiveChildren();
                }

                //wait for it to init correctly
                yield return null;

                item = MQInventory.instance.GetItemByKey(proxyObjectParent._itemKey);

                if (item == null)
                {
                    Debug.LogError("Failed to find Proxy item \"" + proxyObjectParent._itemKey +"\" after loading subscene: " + subScene.GetSceneName());
                    continue;
                }
            }

            // The holder copies the transform of the item's parent, not of the item itself.
            var originalParent = item.transform.parent;
            
            proxyObjectParent.transform.position = originalParent.position;
            proxyObjectParent.transform.localScale = originalParent.localScale;
            proxyObjectParent.transform.rotation = originalParent.rotation;

            if (updateObjects)
            {
                // Starting from data built from the proxy's original, each frame with an entry for
                // the clone fills its unchanged fields from the data passed in, then becomes the
                // source for later frames. E.g. if frames 1 and 3 change the clone, frame 1 is
                // filled from the original and frame 3 from frame 1.
                MQSBFrameData proxyFrameData = MQSBFrameData.GenerateFrameDataForProxyOriginal(proxyObjectParent);
                MQSBFrameData propogateData = proxyFrameData;
                for (int frameIndex = 0; frameIndex < _frames.Count; ++frameIndex)
                {
                    MQSBFrame frame = _frames[frameIndex];
                    MQSBFrameData nextData = frame.UpdateNonChangedObjectData(proxyCloneObj, propogateData);
                    if (nextData != null)
                    {
                        //continue passing on the difference
                        propogateData = nextData;
                    }
                }

                // The clone is then shown as it was before the current frame: its nearest earlier
                // change, or the original's data when no earlier frame changes it.
                MQSBFrame mostRecentChangeFrame = FindPrevFrameChangeForObject(proxyCloneObj, _currentFrame);
                MQSBFrameData restoreFrameData = null;

                if (mostRecentChangeFrame == null)
                {
                    restoreFrameData = proxyFrameData;
                }
                else
                {
                    restoreFrameData = mostRecentChangeFrame.GetObjectFrameData(proxyCloneObj);
                }

                if (proxyCloneObj != null)
                {
                    restoreFrameData.RestoreObject(proxyCloneObj, forceRestore: false);
                }
            }
        }
    }

    /// <summary>
    /// Starts the dialog coroutine only when the current frame has lines, so DialogStarted is not
    /// sent for frames without dialog.
    /// </summary>
    public void PlayDialogForCurrentFrame()
    {
        if (_frames[_currentFrame]._dialogLines.Count > 0)
        {
            StartCoroutine(PlayDialogForCurrentFrameRoutine());
        }
    }

    /// <summary>
    /// DialogFinished is sent here only if a dialog was running.
    /// </summary>
    public void StopDialog()
    {
        if (MQDialog.instance.runningDialog != null)
        {
            MQDialog.instance.StopDialog();

            _eventManager.NotifyObserversOfEvent(Event.DialogFinished);
        }
    }

    /// <summary>
    /// Called when a condition group completes. If end-of-frame methods exist and none are running
    /// yet, they are invoked and the controller waits; otherwise, including a second call while
    /// waiting, it advances.
    /// </summary>
    public void OnTransitionConditionsMet(MQSBTransitionConditionGroup condGroup)
    {
        if (!_waitForScript &&
            _frames[_currentFrame]._endOfFrameEvent.Count > 0)
        {
            //if we have any end of frame actions, we need to call those and wait for notification from the script
            _waitForScript = true;
            InvokeEndOfFrame();
        }
        else
        {
            //else we can go straight to the next frame
            NextFrame();
        }
    }

    /// <summary>
    /// Ends the story without changing _currentFrame; AllFramesEnded is sent and later NextFrame
    /// calls are ignored.
    /// </summary>
    public void ForceStoryFinish()
    {
        OnStoryFramesEnded();
    }

    void OnStoryFramesEnded()
    {
        _ended = true;
        _eventManager.NotifyObserversOfEvent(Event.AllFramesEnded);
    }

    /// <summary>
    /// Stops the groups of the previously monitored frame, then starts the current frame's groups
    /// in order, tagging each with the frame index. Starting stops at the first group that reports
    /// itself complete, so later groups are not started.
    /// </summary>
    void MonitorConditionsForCurrentFrame()
    {
        if (_monitoringFrame > -1)
        {
            foreach (var cond in _frames[_monitoringFrame]._transitionConditions)
            {
                //stop monitoring old conditions next update
                cond.StopConditionMonitor();
            }
        }
        _monitoringFrame = _currentFrame;

        foreach (var cond in _frames[_monitoringFrame]._transitionConditions)
        {
            cond._groupNumber = _monitoringFrame;
            //start monitoring new conditions next update
            bool groupCompleted = cond.StartConditionMonitor(this);
            if (groupCompleted)
            {
                break;  //don't bother monitoring the rest if this condition group is already completed
            }
        }
    }

    /// <summary>
    /// Sends DialogStarted, loads dialog data from the frame's asset and waits for all lines to
    /// play.
    /// </summary>
    IEnumerator PlayDialogForCurrentFrameRoutine()
    {
        _eventManager.NotifyObserversOfEvent(Event.DialogStarted);

        var dialogLines = _frames[_currentFrame]._dialogLines;

        MQDialogData dialogData = MQDialogData.Load(_frames[_currentFrame]._dialogAsset);
        yield return StartCoroutine(MQDialog.instance.PlayDialogLines(dialogLines, dialogData, this));
        
        if (MQDialog.instance.runningDialog == null) //not cut off by newer lines (StopDialog has told the observers)
            _eventManager.NotifyObserversOfEvent(Event.DialogFinished);
    }

    /// <summary>
    /// Stores only the component and the method's name; the method is looked up again by name when
    /// invoked.
    /// </summary>
    public void AddActionAtStart(Component comp, MethodInfo info)
    {
        var fEvent = new MQSBFrame.FrameEvent();
        fEvent.comp = comp;
        fEvent.method = info.Name;

        _frames[_currentFrame]._startOfFrameEvent.Add(fEvent);
    }

    public void AddActionAtEnd(Component comp, MethodInfo info)
    {
        var fEvent = new MQSBFrame.FrameEvent();
        fEvent.comp = comp;
        fEvent.method = info.Name;

        _frames[_currentFrame]._endOfFrameEvent.Add(fEvent);
    }

    /// <summary>
    /// Calls each start-of-frame method in list order, with this controller as the only argument.
    /// The lookup matches a public method of that name taking a single MQSBFrameController, so
    /// renaming that method or changing its parameters breaks the stored entry.
    /// </summary>
    public void InvokeStartOfFrame()
    {
        var eventList = _frames[_currentFrame]._startOfFrameEvent;
        Type[] paramTypes = new Type[] { typeof(MQSBFrameController) };
        for (int i = 0; i < eventList.Count; ++i)
        {
            var frameEvent = eventList[i];
            var methodInfo = frameEvent.comp.GetType().GetMethod(frameEvent.method, paramTypes);
            methodInfo.Invoke(frameEvent.comp, new object[] { this });
        }
    }

    /// <summary>
    /// Same lookup and order as InvokeStartOfFrame, for the end-of-frame list.
    /// OnTransitionConditionsMet does not advance after calling this, so the story moves on only
    /// when NextFrame is called again.
    /// </summary>
    public void InvokeEndOfFrame()
    {
        var eventList = _frames[_currentFrame]._endOfFrameEvent;
        Type[] paramTypes = new Type[] { typeof(MQSBFrameController) };
        for (int i = 0; i < eventList.Count; ++i)
        {
            var frameEvent = eventList[i];
            var methodInfo = frameEvent.comp.GetType().GetMethod(frameEvent.method, paramTypes);
            methodInfo.Invoke(frameEvent.comp, new object[] { this });
        }
    }

    /// <summary>
    /// Returns null for a null routine; otherwise starts it on this MonoBehaviour and returns the
    /// Coroutine, which callers can yield to wait on.
    /// </summary>
    Coroutine StartCoroutineEditorBlock(IEnumerator routine)
    {
        if (routine == null)
        {
            return null;
        }

        return StartCoroutine(routine);
    }
}

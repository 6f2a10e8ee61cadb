/*
 * Plays a list of dialog lines as timed subtitles through one scene-wide instance. PlayDialogLines
 * stops the previous source's dialog and runs PlayDialogLinesRoutine. The routine looks up each
 * line in MQDialogData, waits the computed gap and shows the line through PlayDialog. Each shown
 * line clears itself after its duration unless a newer line has replaced the text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Reign;
using System;

public class MQDialog : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one returned.
    /// </summary>
    private static MQDialog 	_instance = null;

    private MQSBFrameController _dialogueSource;
    
    private Text                _subtitleText;
    private IEnumerator         _runningDialogRoutine;
    private List<MQSBFrame.DialogLine> 	_runningDialog;

	public List<MQSBFrame.DialogLine> 		runningDialog{ get{ return _runningDialog; } }

	public static MQDialog instance
    {
        get 
        {
            if(!_instance)
            {
                Debug.LogError("MQDialog instance not found.");
            }
    
            return _instance; 
        }
    }
    
    // Use this for initialization
    void Awake ()
    {
        _instance = this;
    }

    /// <summary>
    /// Turns subtitles off only if a routine was running. Hide coroutines already started by
    /// PlayDialog keep running and clear their own text.
    /// </summary>
    public void StopDialog()
    {
        if(_runningDialogRoutine != null)
        {
            StopCoroutine(_runningDialogRoutine);
            MQSubtitleManager.instance.setSubtitlesActive (false);
        }
        
        _runningDialogRoutine = null;
        _runningDialog = null;
    }

    public IEnumerator PlayDialogLines (List<MQSBFrame.DialogLine> dialogLines, MQDialogData dialogData, MQSBFrameController newDialogueSource)
    {
        if(_dialogueSource != null)
        {
            _dialogueSource.StopDialog();
        }
        _dialogueSource = newDialogueSource;
        
        IEnumerator routine = PlayDialogLinesRoutine(dialogLines, dialogData);
        _runningDialog = dialogLines;
        _runningDialogRoutine = routine;
        yield return StartCoroutine(_runningDialogRoutine);
        
        // Cleared only if no later PlayDialogLines or StopDialog replaced the routine while this
        // one waited, so a newer dialog's state is kept.
        if(_runningDialogRoutine == routine)
        {
            _runningDialogRoutine = null;
            _runningDialog = null;
        }
    }

    public IEnumerator PlayDialogLinesRoutine (List<MQSBFrame.DialogLine> dialogLines, MQDialogData dialogData)
    {
        MQSBFrame.DialogLine prevLine = null;

		MQSubtitleManager.instance.setSubtitlesActive (true);
        
        for(int i = 0; i < dialogLines.Count; i++)
        {
            MQSBFrame.DialogLine line = dialogLines[i];
            MQDialogData.Line lineData = dialogData.GetLineForID(line.lineID);

            // A missing line is logged and skipped without updating prevLine, so the next gap is
            // still measured from the last line played.
            if(lineData == null)
            {
                Debug.LogError("Dialog line \""+line.lineID+"\" not found");
            }
            else
            {
                // The gap is measured from the start of the previous line: its duration times
                // playPosition, plus playOffset, clamped at 0. With a previous line of 4 seconds,
                // playPosition 0.5 and playOffset -1, the next line starts 1 second later. The
                // first line has no gap.
                float delay = 0.0f;
                if(prevLine != null)
                {
                    delay = prevLine.duration * line.playPosition;
                    delay += line.playOffset;
                    if(delay < 0)
                    {
                        delay = 0;
                    }
                }
                
                if(delay > 0)
                {
                    yield return new WaitForSeconds(delay);
                }

                PlayDialog(lineData, line.duration);
                prevLine = line;
                
                // Only the last line is waited out, so subtitles stay active for its full
                // duration.
                if(i+1 >= dialogLines.Count)
                {
                    yield return new WaitForSeconds(line.duration);
                }
            }
        }

		MQSubtitleManager.instance.setSubtitlesActive (false);
    }

    public void PlayDialog(MQDialogData.Line line, float duration)
    {
        if(_subtitleText == null)
        {
            _subtitleText = MQGameManager.instance.uiManager.subtitleText;
        }
        
        string dialogText = line.text;
        if(line.character != MQCharacter.Character.None)
        {
			string characterName = string.Empty;
			// John is shown as Dad; every other character uses its enum name.
			if (line.character == MQCharacter.Character.John) {
				characterName = "Dad";
			}else{
				characterName = line.character.ToString ();
			}

			dialogText = characterName + ": " + dialogText;
        }

        _subtitleText.text = dialogText;

		// Lisa's subtitle is tied to the player object; other characters are looked up with
		// MQCharacter.GetCharacter.
		MQSubtitleManager.instance.UpdateWithNewSubtitles (line.character == MQCharacter.Character.Lisa? MQPlayer.instance.gameObject : MQCharacter.GetCharacter (line.character));

        StartCoroutine(HideDialogLineAfterDelayRoutine(_subtitleText.text, duration));
    }

    private IEnumerator HideDialogLineAfterDelayRoutine (string text, float duration)
    {
        yield return new WaitForSeconds(duration);
        
        // Clears only if the text is unchanged, so an older line's timer cannot erase a newer
        // line.
        if(_subtitleText.text == text)
        {
            _subtitleText.text = String.Empty;
        }
    }
}

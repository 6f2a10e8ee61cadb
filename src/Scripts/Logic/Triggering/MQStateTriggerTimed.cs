/*
 * Fires the state change each time _timeToTrigger seconds pass, then repeats or stops. Restart
 * resets the counters and re-enables the script.
 */
using UnityEngine;

public class MQStateTriggerTimed : MQStateTrigger
{
    public float                            _timeToTrigger = 1.0f;
    public int                              _repeat;
    private float                           _timer;
    private int                             _loops;
    
    // Use this for initialization
    protected override void Start ()
    {
        base.Start();
    }

    public void Restart()
    {
        _timer = 0.0f;
        _loops = 0;
        this.enabled = true;
    }
    
    public void Update()
    {
        _timer += Time.deltaTime;
        if(_timer >= _timeToTrigger)
        {
            TriggerStateChange();
            
            // -1 repeats forever. Otherwise the trigger fires _repeat + 1 times in all, so 2 gives
            // three. Subtracting keeps leftover time, and it fires at most once per frame.
            if(_repeat == -1 || ++_loops <= _repeat)
            {
                _timer -= _timeToTrigger;
            }
            else
            {
                enabled = false;
            }
        }
    }

} //MQStateTriggerTimed

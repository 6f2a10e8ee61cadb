using UnityEngine;

// Whether an object is being inspected: MQPickupableBehaviour sets Inspecting / NotInspecting,
// props that react to inspection (MQRadioTuner, MQStateInteractiveBook) observe it.
public class MQInspectableBehaviour : TTStateMachineBehaviour<InspectionState>
{

}

/*
 * When an object carrying an MQFilm is received, this plays the projector sound and disables the
 * film's pickup, hover and inspect components. It shines the film's photo through the light as a
 * cookie and hands the same texture to the developer. It then waits for the developer's Project
 * coroutine. Afterwards it re-enables the photo's interactions, turns the light off and sets the
 * sound's switch parameter to 1.
 */
using UnityEngine;
using System.Collections;

public class MQPhotoProjectorBehaviour : MonoBehaviour
{
  public MQPhotoDeveloper _photo;

  [FMODUnity.EventRef]
  private const string _audioEventProjector = "event:/SFX/Projector";

  private Light _light;

  private MQReceivableBehaviour _receivable;

  private FMOD.Studio.EventInstance _audioInstanceProjector;
  private FMOD.Studio.ParameterInstance _audioParamSwitch;

  private void Start()
  {
    _receivable = GetComponent<MQReceivableBehaviour>();
    if (_receivable)
    {
      _receivable.addDelegate(onObjectReceived);
    }

    // Takes the first Light found under this object's parent, so the projector and its lamp must
    // share a parent.
    _light = transform.parent.GetComponentInChildren<Light>();

    _audioInstanceProjector = FMODUnity.RuntimeManager.CreateInstance(_audioEventProjector);
    // The parameter handle is kept, so RunProjector can set it at the start and end of each run.
    _audioInstanceProjector.getParameter("Off switch", out _audioParamSwitch);


    FMOD.ATTRIBUTES_3D attrib = FMODUnity.RuntimeUtils.To3DAttributes(gameObject);
    _audioInstanceProjector.set3DAttributes(attrib);
  }

  private void OnDestroy()
  {
    if (_audioInstanceProjector != null)
    {
      _audioInstanceProjector.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
      _audioInstanceProjector.release();
      _audioInstanceProjector = null;
    }
  }

  private void onObjectReceived(ReceivableEventType action, MQReceivableBehaviour behaviour)
  {
    switch (action)
    {
      case ReceivableEventType.receivedObject:
        {
          MQFilm film = behaviour.gameObject.GetComponentInChildren<MQFilm>();
          if (film)
          {
              StartCoroutine(RunProjector(film));
          }
        }
        break;
    }
  }

  private IEnumerator RunProjector(MQFilm film)
  {

    if (_audioInstanceProjector != null)
    {
      // The switch parameter is zeroed before each start, since a finished run leaves it at 1.
      _audioParamSwitch.setValue(0);
      _audioInstanceProjector.start();
    }

    MQPickupableBehaviour filmInteract = film.gameObject.GetComponent<MQPickupableBehaviour>();
    MQHoverableBehaviour filmHover = film.gameObject.GetComponent<MQHoverableBehaviour>();
    MQInspectableBehaviour filmInspect = film.gameObject.GetComponent<MQInspectableBehaviour>();

    if (filmInteract)
    {
      // Each film component is disabled and has shouldObjectDisableWhenInvisible cleared. The
      // photo's matching components are re-enabled below with it set back to true.
      filmInteract.shouldObjectDisableWhenInvisible = false;
      filmInteract.enabled = false;
    }

    if (filmHover)
    {
      filmHover.shouldObjectDisableWhenInvisible = false;
      filmHover.enabled = false;
    }

    if (filmInspect)
    {
      filmInspect.shouldObjectDisableWhenInvisible = false;
      filmInspect.enabled = false;
    }

    _light.cookie = film.photo;
    _light.enabled = true;
    _photo.SetPicture(film.photo);

    // Runs Project on the developer's own MonoBehaviour and waits for it, so the light stays on
    // for the full _developmentTime.
    yield return _photo.StartCoroutine(_photo.Project());

    MQPickupableBehaviour photoInteract = _photo.gameObject.GetComponent<MQPickupableBehaviour>();
    MQHoverableBehaviour photoHover = _photo.gameObject.GetComponent<MQHoverableBehaviour>();
    MQInspectableBehaviour photoInspect = _photo.gameObject.GetComponent<MQInspectableBehaviour>();

    if (photoHover)
    {
      photoHover.enabled = true;
      photoHover.shouldObjectDisableWhenInvisible = true;
    }

    if (photoInteract)
    {
      photoInteract.enabled = true;
      photoInteract.shouldObjectDisableWhenInvisible = true;
    }

    if (photoInspect)
    {
      photoInspect.enabled = true;
      photoInspect.shouldObjectDisableWhenInvisible = true;
    }

      _light.enabled = false;
    _audioParamSwitch.setValue(1f);
  }
}

/*
 * Drives photo paper through a custom-shader material with two floats. Project raises
 * _ColourIntensity and is run by MQPhotoProjectorBehaviour. Rinse runs when the paper lands in the
 * tray, raises _PhotoOpacity and marks the state Developed. Both fade over _developmentTime
 * seconds with sine easing and disable the paper's pickup and hover while running. Once Developed,
 * DevelopPhoto and CleanPhoto return at once and the tray is switched off.
 */
using UnityEngine;
using System.Collections;

public class MQPhotoDeveloper : TTStateMachineBehaviour<DevelopedState>
{
  public GameObject _tray;

  private Material _photoPaper;
  private MQPickupableBehaviour _pickup;
  private MQHoverableBehaviour _hover;

  private MQReceivableBehaviour _trayReceivable;
  private MQHoverableBehaviour _trayHoverbale;

  public float _developmentTime = 5f;

  private string _strColourIntensity = "_ColourIntensity";
  private string _strPhotoOpacity = "_PhotoOpacity";

  protected override void OnStart()
  {
    _pickup = GetComponent<MQPickupableBehaviour>();
    _hover = GetComponent<MQHoverableBehaviour>();

    _trayReceivable = _tray.GetComponent<MQReceivableBehaviour>();
    if (_trayReceivable)
    {
      _trayReceivable.addDelegate(PlacedInTray);
    }

    _trayHoverbale = _tray.GetComponent<MQHoverableBehaviour>();

    // If several materials use the shader, the last one wins. If none does, the component disables
    // itself and _photoPaper stays null.
    Material[] materials = GetComponent<Renderer>().materials;
    foreach (Material mat in materials)
    {
      if (mat.shader.name == "Custom/MQPhotoDevelop")
      {
        _photoPaper = mat;
      }
    }

    if (!_photoPaper)
    {
      Debug.LogError("Required shader not found.");
      enabled = false;
      return;
    }

    // Paper that is already Developed at start shows the full picture. Otherwise it starts
    // invisible with no colour.
    _photoPaper.SetFloat(_strPhotoOpacity, activeState == DevelopedState.Developed ? 1f : 0f);
    _photoPaper.SetFloat(_strColourIntensity, 0f);
  }

  public void PlacedInTray(ReceivableEventType eventType, MQReceivableBehaviour behaviour)
  {
    if (eventType == ReceivableEventType.receivedObject)
    {
      CleanPhoto();
    }
  }

  public void SetPicture(Texture2D photo)
  {
    _photoPaper.SetTexture("_Photo", photo);
  }

  public void DevelopPhoto()
  {
    if (activeState == DevelopedState.Developed)
    {
      return;
    }

    StartCoroutine(Project());
  }

  public void CleanPhoto()
  {
    if (activeState == DevelopedState.Developed)
    {
      return;
    }

    StartCoroutine(Rinse());
  }

  public IEnumerator Project()
  {
    Debug.Log("Starting projection.");

    _pickup.enabled = false;
    _hover.enabled = false;

    float time = 0f;
    float currentExposure = _photoPaper.GetFloat(_strColourIntensity);
    float targetExposure = 1f;

    while (time < 1f)
    {
      // With _developmentTime 5, time grows by deltaTime / 5, so the fade takes about five
      // seconds.
      time += Time.deltaTime * (1f / _developmentTime);
      _photoPaper.SetFloat(_strColourIntensity, Mathf.Lerp(currentExposure, targetExposure, TTEasing.EaseInOut(time, TTEasing.Type.Sine)));

      yield return MQGameManager.MaintainCoroutines();
    }

    _pickup.enabled = true;
    _hover.enabled = true;
  }

  private IEnumerator Rinse()
  {
    // Starts from the current opacity, so a rinse picks up from whatever value is already set.
    float currentPhotoOpacity = _photoPaper.GetFloat(_strPhotoOpacity);
    float targetOpacity = 1f;

    _pickup.enabled = false;
    _hover.enabled = false;

    float time = 0f;

    while (time < 1f)
    {
      time += Time.deltaTime * (1f / _developmentTime);
      _photoPaper.SetFloat(_strPhotoOpacity, Mathf.Lerp(currentPhotoOpacity, targetOpacity, TTEasing.EaseInOut(time, TTEasing.Type.Sine)));

      yield return MQGameManager.MaintainCoroutines();
    }

    activeState = DevelopedState.Developed;

    _pickup.enabled = true;
    _hover.enabled = true;
    // Disabling the tray's hover and receivable means the tray takes no further objects after
    // development.
    _trayHoverbale.enabled = false;
    _trayReceivable.enabled = false;
  }
}

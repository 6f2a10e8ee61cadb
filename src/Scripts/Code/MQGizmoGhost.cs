/*
 * Draws every child mesh of this object as an editor gizmo, filled, wireframe or both, in the
 * chosen colours. Because the component runs in edit mode, Start gathers the MeshFilter list in
 * the editor too.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
public class MQGizmoGhost : MonoBehaviour
{

  public bool _showMesh = true;
  public bool _showWireFrame = true;

  public Color _meshColor = Color.green;
  public Color _wireColor = Color.yellow;

  MeshFilter[] _meshes;
  void Start()
  {
    // Includes this object's own MeshFilter. Until Start has run, _meshes is null and OnDrawGizmos
    // draws nothing.
    MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();
    if (filters.Length == 0)
    {
      _meshes = null;
      return;
    }
    _meshes = filters;
  }

  void OnDrawGizmos()
  {
    if (_meshes == null || (!_showMesh && !_showWireFrame))
    {
      return;
    }
    Gizmos.color = Color.green;
    foreach (MeshFilter meshfilter in _meshes)
    {
      if (_showMesh)
      {
        Gizmos.color = _meshColor;
        // Uses sharedMesh with the filter's world position, rotation and lossy scale, so each mesh
        // is drawn where it renders.
        Gizmos.DrawMesh(meshfilter.sharedMesh, meshfilter.transform.position,
                     meshfilter.transform.rotation, meshfilter.transform.lossyScale);

      }
      if (_showWireFrame)
      {
        Gizmos.color = _wireColor;
        Gizmos.DrawWireMesh(meshfilter.sharedMesh, meshfilter.transform.position,
                         meshfilter.transform.rotation, meshfilter.transform.lossyScale);
      }
    }
  }
}

/*
 * Keeps Lucy at a tagged position node that is closest to the player and has a clear raycast to
 * them. Start gathers the four kinds of tagged node, stores each with the zone the zone manager
 * finds for it, and subscribes PlayerEnteredZone to zone changes. Each zone change rebuilds the
 * candidate list by comparing two-character floor prefixes of zone names against the player's zone
 * and _target, then hides Lucy. Every frame, Update keeps only the candidates that can see the
 * player and picks the nearest. If that node differs from the current one, moveToTargetNode
 * teleports Lucy there and shows her again. Until a zone change fills the list, Update finds
 * nothing and Lucy is not moved.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Position Lucy in line of sight and closest to the player.
/// </summary>
public class MQLucyPlayerGuideBehaviour : MonoBehaviour
{
	/// <summary>
	/// Pairs a node with its zone, which Start looks up once, so zone rebuilds only read the stored
	/// value.
	/// </summary>
	private struct NodeWithZone
    {
        public MQZoneManager.Zone zone;
        public GameObject        node;

        public NodeWithZone(GameObject obj, MQZoneManager.Zone zone) { node = obj;  this.zone = zone; }
    }

	#region public data
	/// <summary>
	/// Reference to Lucy's GameObject. Update the target to this GameObject's position.
	/// </summary>
	public GameObject	_Lucy		= null;
	#endregion
	
	#region private data
    [SerializeField]
    private MQZoneManager.Zone _target;
    /// <summary>
    /// Read-only view of the serialized _target zone; PlayerEnteredZone measures every node
    /// category against it.
    /// </summary>
    public  MQZoneManager.Zone target { get { return _target; } }
    
    private List<NodeWithZone> _topOfStairsNodes    = null;
    private List<NodeWithZone> _bottomOfStairsNodes = null;
    private List<NodeWithZone> _hallwayNodes        = null;
    private List<NodeWithZone> _roomNodes           = null;
    
	//The nodes that Lucy will go to depending on where the player will go, each floor has different set of nodes.
	private List<GameObject> _nodesOnThisFloor     = null;
	
	//If there are two nodes on the same platform for Lucy to go to, the node that's in line of sight is prioritized.
	private List<GameObject> _nodesInLineOfSight   = null;
	
	//The node Lucy's at.
	private GameObject      _targetNode				= null;
	
	private GameObject		_player			        = null;
	#endregion

	#region MonoBehaviour functions

	private void Start() 
	{
		_player = GameObject.FindGameObjectWithTag ( "Player" );

		_topOfStairsNodes   = new List<NodeWithZone>();
        _bottomOfStairsNodes= new List<NodeWithZone>();
        _hallwayNodes      = new List<NodeWithZone>();
        _roomNodes         = new List<NodeWithZone>();

		_nodesOnThisFloor       = new List<GameObject>();
		_nodesInLineOfSight     = new List<GameObject>();

		GameObject[] topOfStairs	= GameObject.FindGameObjectsWithTag ( "Lucy Position Node/Top Of Stairs" );
		GameObject[] bottomOfStairs	= GameObject.FindGameObjectsWithTag ( "Lucy Position Node/Bottom Of Stairs" );
		GameObject[] hallway		= GameObject.FindGameObjectsWithTag ( "Lucy Position Node/Hallway" );
		GameObject[] room			= GameObject.FindGameObjectsWithTag ( "Lucy Position Node/Room" );

		foreach ( GameObject _node in topOfStairs )
			_topOfStairsNodes.Add ( new NodeWithZone ( _node, MQZoneManager.instance.FindZoneForGameObject ( _node ) ) );
		
		foreach ( GameObject _node in bottomOfStairs )
			_bottomOfStairsNodes.Add ( new NodeWithZone ( _node, MQZoneManager.instance.FindZoneForGameObject ( _node ) ) );

		foreach ( GameObject _node in hallway )
			_hallwayNodes.Add ( new NodeWithZone ( _node, MQZoneManager.instance.FindZoneForGameObject ( _node ) ) );

		foreach ( GameObject _node in room )
			_roomNodes.Add ( new NodeWithZone ( _node, MQZoneManager.instance.FindZoneForGameObject ( _node ) ) );
		
		MQZoneManager.RegisterAllObserver ( new System.Action<MQZoneManager.Zone> ( PlayerEnteredZone ) );
	}

	private void Update() 
	{
		// The component is looked up every frame; if it is missing, only an error is logged and
		// the node search still runs.
		MQLineOfSight lineOfSight = _Lucy.GetComponentInChildren<MQLineOfSight>();
		
		if ( !lineOfSight )
			Debug.LogError ( "No line of sight on Lucy.", _Lucy );

		GameObject closestNode	= null;
		// Start value that any real distance beats; because the comparison is strict, a tie keeps
		// the node that comes first in the list.
		float 		closestDist	= 10000000000.0f;

		_nodesInLineOfSight.Clear();

		// Eliminate the objects not in line of sight.
		foreach ( GameObject _object in _nodesOnThisFloor )
			if ( !isBlockedByScenery ( _object.transform.position ) )
				_nodesInLineOfSight.Add ( _object );

		foreach ( GameObject _object in _nodesInLineOfSight )
		{
			float distToPlayer = ( _player.transform.position - _object.transform.position ).magnitude;

			if ( distToPlayer < closestDist )
			{
				closestNode	= _object;
				closestDist	= distToPlayer;
			}		
		}		

		// With no candidate in sight, closestNode stays null and Lucy is left as she is, including
		// hidden if a zone change just hid her.
		bool foundNewClosestNode = ( closestNode != null && _targetNode != closestNode );

		if ( foundNewClosestNode )
		{
			_targetNode = closestNode;
			moveToTargetNode();
		}
	}
	
	/// <summary>
	/// Rebuilds _nodesOnThisFloor from scratch. Two zones count as the same floor when their names
	/// share the first two characters, so every zone name must be at least two characters long or
	/// Substring throws.
	/// </summary>
	private void PlayerEnteredZone ( MQZoneManager.Zone zone )
	{
		_nodesOnThisFloor.Clear();
		
		string playerZone = zone.ToString();
		string targetZone = _target.ToString();
		
		string playerFloor = playerZone.Substring ( 0, 2 );
		string targetFloor = targetZone.Substring ( 0, 2 );

		MQExtensions.SetObjectVisibility ( _Lucy, false ); // Turn off Lucy temporarily to run the checking of her line of sight.
		_targetNode = null; // The next check places her again, even at the node she is at.
		
		foreach ( NodeWithZone _object in _roomNodes )
		{
		    string objectFloor = _object.zone.ToString().Substring ( 0, 2 );
			
			// Room nodes are kept on the player's floor, except those inside the target zone
			// itself.
			if ( objectFloor == playerFloor && _object.zone != target )
			    _nodesOnThisFloor.Add ( _object.node );
		}

		foreach ( NodeWithZone _object in _hallwayNodes )
		{
		    string objectFloor = _object.zone.ToString().Substring ( 0, 2 );
			
			// Hallway nodes are kept on the player's floor only when that floor is not the
			// target's floor.
			if ( objectFloor == playerFloor && objectFloor != targetFloor )
			    _nodesOnThisFloor.Add ( _object.node );
		}
			
		foreach ( NodeWithZone _object in _topOfStairsNodes )
		{
		    string objectFloor = _object.zone.ToString().Substring ( 0, 2 );
			
			// Stair nodes ignore the player's floor. A top node qualifies when its zone orders
			// before target in the enum, a bottom node when it orders after, and in both cases
			// only off the target's floor.
			if ( objectFloor != targetFloor && _object.zone < target )
			    _nodesOnThisFloor.Add ( _object.node );
		}
		
		foreach ( NodeWithZone _object in _bottomOfStairsNodes )
		{
		    string objectFloor = _object.zone.ToString().Substring ( 0, 2 );
			
			if ( objectFloor != targetFloor && _object.zone > target )
			    _nodesOnThisFloor.Add ( _object.node );
		}
	}
	
	/// <summary>
	/// Returns true unless the ray from pos toward the player hits something on the Player layer.
	/// The ray runs one unit past the player, so a hit on the player's own collider counts as clear
	/// sight.
	/// </summary>
	private bool isBlockedByScenery ( Vector3 pos )
	{
		Vector3		rayDirection	= _player.transform.position - pos;
		RaycastHit	raycast;
		
		Physics.Raycast ( pos, rayDirection, out raycast, rayDirection.magnitude + 1 );

		return ( raycast.collider == null || raycast.collider.gameObject.layer != LayerMask.NameToLayer ( "Player" ) );
	}
	
	private void moveToTargetNode()
	{
		Debug.Log ( "Target node currently" + _targetNode.name + ".", _targetNode );
		// Teleports rather than moves, and makes Lucy visible again after PlayerEnteredZone hid
		// her.
		_Lucy.transform.position = _targetNode.transform.position;
		MQExtensions.SetObjectVisibility ( _Lucy, true );
	}
	#endregion

}

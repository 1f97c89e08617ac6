/*
 * Holds one diamond piece of a formation: its state, its scattered start and placed target
 * positions, its particle effects and the collider extensions that join it to neighbours. SetIdle
 * records the current local position as the target, scatters a start position around it and hides
 * the piece in Setup; BeTriggered moves it on to Idle and then Moving.
 * DiamondFormation.FixedUpdate advances Moving, Dropping and Finish by reading and writing State,
 * StateTimer, both positions and drop_velocity directly. ExtensionCollisionObject is a template:
 * TryAddCollisionExtension activates it for the first neighbour and clones it for later ones, and
 * the clones are tracked in m_extensionCollisionObjects.
 */
using UnityEngine;
using System.Collections.Generic;

public class Diamond : MonoBehaviour {
	/// <summary>
	/// Seconds the Moving state takes to lerp from m_startPosition to m_targetPosition;
	/// DiamondFormation also reads the fall and shake constants.
	/// </summary>
	public const float TransitionTime = 0.5f;
	public const float FallAcceleration = 50.0f;
	public const float MaxFallVelocity = 100.0f;
	public const float ShakeIntensityMax = 2.0f;
	
	/// <summary>
	/// States run in declaration order: SetIdle sets Setup, BeTriggered or a one-second wait gives
	/// Idle, BeTriggered gives Moving, and the formation moves on to Dropping and Finish.
	/// </summary>
	public enum DiamondState {
		NotSet,
		Setup,
		Idle,
		Moving,
		Dropping,
		Finish
	};
	
	public GameObject SparkParticlesPrefab;
	public GameObject DustParticlesPrefab;
	public GameObject ColliderContainer;
	public GameObject ExtensionCollisionObject;
	public GameObject ExtensionContainer;
	public GameObject DiamondRenderableObject;

	public MeshFilter DiamondMeshFilterForDebug;

	public DiamondState State = DiamondState.NotSet;

	public float StateTimer = 0.0f;

	/// <summary>
	/// Local positions: start is the randomly scattered point the piece appears at, target is where
	/// it was placed.
	/// </summary>
	public Vector3 m_startPosition;
	public Vector3 m_targetPosition;
	/// <summary>
	/// Holds only the clones of the template, never the template itself.
	/// </summary>
	private List<GameObject> m_extensionCollisionObjects = null;

	/// <summary>
	/// Distance subtracted from world y on each fixed step while Dropping; reset to zero on
	/// entering that state.
	/// </summary>
	public float drop_velocity;
	
	public Vector3 GetTargetPosition() {
		return m_targetPosition;
	}

	/// <summary>
	/// Colours the wire mesh by state. In play mode it adds the parent's world position to the
	/// local target, ignoring parent rotation and scale, and flattens y to 0 to show the landing
	/// spot.
	/// </summary>
	private void OnDrawGizmos() {
		Gizmos.color = Color.white;
		
		if(State == DiamondState.Setup) {
			Gizmos.color = Color.blue;
		}
		else if(State == DiamondState.Moving) {
			Gizmos.color = Color.green;
		}
		else if (State == DiamondState.Dropping) {
			Gizmos.color = Color.red;
		}
		else if (State == DiamondState.Finish) {
			Gizmos.color = Color.black;
		}

		if(Application.isPlaying) {
			Vector3 wire_pos = transform.parent.position + m_targetPosition;
			wire_pos.y = 0.0f;
			Gizmos.DrawWireMesh(DiamondMeshFilterForDebug.sharedMesh, wire_pos, Quaternion.identity, new Vector3(1.5f, 1.5f, 1.5f));
		}
		else {
			Vector3 wire_pos = transform.position;
			wire_pos.y = 0.0f;
			Gizmos.DrawWireMesh(DiamondMeshFilterForDebug.sharedMesh, wire_pos, Quaternion.identity, new Vector3(1.5f, 1.5f, 1.5f));
		}
	}
	
	private void OnDrawGizmosSelected() {

	}

	private void Start() {
		UpdateCollisionExtensions();
	}

	/// <summary>
	/// Outside play mode only the two positions are set and the state stays unchanged. In play mode
	/// a piece placed at (100, 400, 0) might start at (-250, 402, 310), since x and z move up to
	/// 500 and y up to 5.
	/// </summary>
	public void SetIdle() {
		UpdateCollisionExtensions();

		m_targetPosition = m_startPosition = transform.localPosition;
		
		if (Application.isPlaying) {
			m_startPosition.x += Random.Range(-500.0f, 500.0f);
			m_startPosition.y += Random.Range(-5.0f, 5.0f);
			m_startPosition.z += Random.Range(-500.0f, 500.0f);

			StateTimer = 0.0f;
			State = DiamondState.Setup;
			// The piece stays hidden and without colliders until Setup ends; the colliders return
			// only in Finish.
			DiamondRenderableObject.SetActive(false);
			SetCollisionObjectsActive(false);
		}
	}

	public void AddSparkParticles() {
		if (SparkParticlesPrefab == null) {
			return; // no-op
		}

		// An inactive template means no neighbour was accepted, so there are no extensions to
		// spark on.
		if (!ExtensionCollisionObject.activeSelf) {
			return;
		}

		/* part of extension work */
		// spawn on ExtensionCollisionObject
		{
			Vector3 position = transform.position;
			// Sparks appear 42.5 units out from the diamond's centre along the direction the
			// extension faces.
			position += ExtensionCollisionObject.transform.rotation * new Vector3(0.0f, 0.0f, 42.5f);

			GameObject spark_particles = Instantiate(SparkParticlesPrefab, position, Quaternion.identity) as GameObject;
			// Parented so the sparks follow the diamond as it drops; each one is destroyed after
			// two seconds.
			spark_particles.transform.parent = transform;
			Destroy(spark_particles, 2.0f);
		}

		// spawn on extensions
		foreach (GameObject go in m_extensionCollisionObjects) {
			Vector3 position = transform.position;
			position += go.transform.rotation * new Vector3(0.0f, 0.0f, 42.5f);

			GameObject spark_particles = Instantiate(SparkParticlesPrefab, position, Quaternion.identity) as GameObject;
			spark_particles.transform.parent = transform;
			Destroy(spark_particles, 2.0f);
		}
		/* part of extension work */
	}

	public void AddGroundParticles() {
		if (DustParticlesPrefab == null) {
			return; // no op
		}

		// instantiate on ground
		Vector3 position = transform.position;
		// Flattened to y 0 so the dust spawns on the ground under the diamond, tipped -90 degrees
		// about x.
		position.y = 0.0f;
		GameObject dust_particles = Instantiate(DustParticlesPrefab, position, Quaternion.Euler(-90.0f, 0.0f, 0.0f)) as GameObject;
		dust_particles.transform.parent = transform;
		Destroy(dust_particles, 2.0f);
	}

	/// <summary>
	/// Rebuilds the clone list from the container's children and skips the template, so clones made
	/// earlier are found again after a reload.
	/// </summary>
	private void UpdateCollisionExtensions() {
		m_extensionCollisionObjects = new List<GameObject>();
		for (int i = 0; i < ExtensionContainer.transform.childCount; ++i) {
			GameObject child_object = ExtensionContainer.transform.GetChild(i).gameObject;

			// needs to be skipped so we're not accidentally deleting
			// the original copy that we're using during preview play
			if (child_object == ExtensionCollisionObject) {
				continue;
			}

			m_extensionCollisionObjects.Add(child_object);
		}
	}

	/// <summary>
	/// The template is only deactivated, not destroyed. The clones are removed with
	/// DestroyImmediate, which also works in edit mode.
	/// </summary>
	public void ClearCollisionExtensions() {
		ExtensionCollisionObject.SetActive(false);

		UpdateCollisionExtensions();

		for (int i = 0; i < m_extensionCollisionObjects.Count; ++i) {
			DestroyImmediate(m_extensionCollisionObjects[i]);
		}

		m_extensionCollisionObjects.Clear();
	}

	/// <summary>
	/// Only the horizontal distance counts. A neighbour is accepted between 51.000004 and 89.25
	/// units (105 times 0.85), so one at 85 gains an extension and one at 100 does not.
	/// </summary>
	public void TryAddCollisionExtension(GameObject target_diamond) {
		// we cant use actual adjacency center because it has to
		// match up with naturally placed diamonds
		Vector3 adjacency_direction = target_diamond.transform.position - transform.position;
		adjacency_direction.y = 0.0f;
		float adjacency_distance = adjacency_direction.magnitude;

		if (adjacency_distance > 105.0f * 0.85f) { // 85% of the width, to avoid loose joints
			return;
		}

		// the double space filler is too thin
		if (adjacency_distance < 51.000004f) { // plus a slight tolerance
			return;
		}

		GameObject line_object = null;

		// The first accepted neighbour reuses the template. Later ones clone it under the same
		// parent at the same local position.
		if (ExtensionCollisionObject.activeSelf) {
			// make a clone, activate that
			line_object = Instantiate<GameObject>(ExtensionCollisionObject);
			line_object.transform.SetParent(ExtensionCollisionObject.transform.parent);

			line_object.transform.localPosition = ExtensionCollisionObject.transform.localPosition;

			if (m_extensionCollisionObjects == null) {
				m_extensionCollisionObjects = new List<GameObject>();
			}

			m_extensionCollisionObjects.Add(line_object);
		}
		else {
			// use template, activate that
			line_object = ExtensionCollisionObject;
			line_object.SetActive(true);
		}

		adjacency_direction.Normalize();

		// Vector3.Angle is unsigned, 0 to 180 degrees from +z, so the sign comes from the x side:
		// a direction of (-1, 0, 1) gives a yaw of -45 and (1, 0, 1) gives +45.
		float angle = Vector3.Angle(new Vector3(0.0f, 0.0f, 1.0f), adjacency_direction);
		if (Vector3.Dot (adjacency_direction, new Vector3(-1.0f, 0.0f, 0.0f)) > 0.0f) {
			line_object.transform.rotation = Quaternion.Euler(0.0f, -angle, 0.0f);
		}
		else {
			line_object.transform.rotation = Quaternion.Euler(0.0f, angle, 0.0f);
		}
	}

	/// <summary>
	/// A NotSet piece is set up first, and one still in Setup skips to Idle at its start point.
	/// Only Idle pieces start Moving, so repeated triggers do not restart a piece already in
	/// motion.
	/// </summary>
	public void BeTriggered() {
		if (State == DiamondState.NotSet) {
			SetIdle();
		}

		if (State == DiamondState.Setup) {
			transform.localPosition = m_startPosition;
			State = DiamondState.Idle;
			DiamondRenderableObject.SetActive(true);
		}

		if (State != DiamondState.Idle) {
			return;
		}

		State = DiamondState.Moving;
		StateTimer = 0.0f;
		DiamondRenderableObject.SetActive(true);
	}

	/// <summary>
	/// Toggles the extension and collider containers together.
	/// </summary>
	public void SetCollisionObjectsActive(bool active) {
		ExtensionContainer.SetActive(active);
		ColliderContainer.SetActive(active);
	}
}

/*
 * Owns the Diamond components under the child "Diamonds" and runs their animation in FixedUpdate.
 * Setup waits a second, Moving lerps to the target, Dropping falls with growing speed until world
 * y reaches 0, and Finish turns the colliders on. Each landing spawns dust and shakes the camera,
 * and PlaySFX runs once per activation. OnEnable rebuilds the list and scatters every piece,
 * BeTriggered passes the trigger on, and AddDiamond, ResetDiamondPrefabs and ClearDiamonds rebuild
 * the children from DiamondPrefab. The static LastFrameSoundPlayed is shared by all formations.
 */
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;

public class DiamondFormation : MonoBehaviour {
	/// <summary>
	/// Local height AddDiamond gives each new piece, which becomes its target and so its drop
	/// height.
	/// </summary>
	public const float DefaultDiamondHeight = 400.0f;
	public const float DiamondWidth = 85.0f;
	public GameObject DiamondPrefab;
	public GameObject TriggerRegion;
	public bool m_editorAddFlushDiamonds = false;
	public int m_editorDiamondsToAdd = 5;

	private List<Diamond> m_diamonds = new List<Diamond>();
	/// <summary>
	/// Cleared in OnEnable so each activation plays at most one landing sound.
	/// </summary>
	private bool m_playedSFX = false;

	//sound load balance
	private static int LastFrameSoundPlayed = 0;

	/// <summary>
	/// Rebuilt in child order. A child without a Diamond component adds a null entry.
	/// </summary>
	public void RefreshDiamondList() {
		GameObject diamond_container = transform.FindChild("Diamonds").gameObject;
		m_diamonds = new List<Diamond>(diamond_container.transform.childCount);
		for (int i = 0; i < diamond_container.transform.childCount; ++i) {
			GameObject child_object = diamond_container.transform.GetChild(i).gameObject;
			m_diamonds.Add(child_object.GetComponent<Diamond>());
		}
	}

	public List<Diamond> GetDiamondList() {
		return m_diamonds;
	}

	private void OnEnable() {
		m_playedSFX = false;

		RefreshDiamondList();

		foreach (Diamond d in m_diamonds) {
			d.SetIdle();
		}
	}

	public void BeTriggered() {
		foreach (Diamond d in m_diamonds) {
			d.BeTriggered();
		}
	}

	/// <summary>
	/// m_diamonds is copied first because AddDiamond replaces it with every child, old pieces
	/// included. The list is only right after the old pieces are destroyed and the final
	/// RefreshDiamondList runs.
	/// </summary>
	public void ResetDiamondPrefabs() {
		Debug.Log ("Resetting prefabs on " + gameObject.name);

		RefreshDiamondList();

		List<Diamond> existing_diamonds = new List<Diamond>(m_diamonds);
		m_diamonds.Clear();

		GameObject diamond_container = transform.FindChild("Diamonds").gameObject;

		foreach (Diamond d in existing_diamonds) {
			GameObject new_diamond = AddDiamond();
			new_diamond.transform.SetParent(diamond_container.transform);
			new_diamond.transform.position = d.transform.position;
			new_diamond.transform.rotation = d.transform.rotation;

			// Called after the copy so the captured target is the old piece's position.
			new_diamond.GetComponent<Diamond>().SetIdle();

			m_diamonds.Add(new_diamond.GetComponent<Diamond>());
		}

		foreach (Diamond d in existing_diamonds) {
			DestroyImmediate(d.gameObject);
		}
		RefreshDiamondList();
	}

	public void ClearDiamonds() {
		RefreshDiamondList();

		foreach (Diamond d in m_diamonds) {
			DestroyImmediate(d.gameObject);
		}

		m_diamonds.Clear();
	}

	public GameObject AddDiamond() {
		GameObject diamond_container = transform.FindChild("Diamonds").gameObject;

		GameObject diamond_object = Instantiate(DiamondPrefab) as GameObject;
		diamond_object.transform.SetParent(diamond_container.transform);
		diamond_object.transform.localPosition = new Vector3(0.0f, DefaultDiamondHeight, 0.0f);
		diamond_object.GetComponent<Diamond>().SetIdle();

		RefreshDiamondList();

		return diamond_object;
	}

	/// <summary>
	/// Draws two blue lines across the width of the trigger box at 200 and 440 units past its -z
	/// edge, raised 0.5. The box offset uses local position only, so rotation is ignored.
	/// </summary>
	private void OnDrawGizmosSelected() {
		float near_distance = 200.0f;
		float far_distance = 440.0f;
		
		BoxCollider trigger_boxcollider = TriggerRegion.GetComponent<BoxCollider>();
		
		Vector3 near_left = transform.position + TriggerRegion.transform.localPosition + trigger_boxcollider.center;
		near_left.x -= trigger_boxcollider.size.x * 0.5f;
		near_left.z -= trigger_boxcollider.size.z * 0.5f;
		near_left.y += 0.5f;
		near_left.z += near_distance;
		
		Vector3 near_right = transform.position + TriggerRegion.transform.localPosition + trigger_boxcollider.center;
		near_right.x += trigger_boxcollider.size.x * 0.5f;
		near_right.z -= trigger_boxcollider.size.z * 0.5f;
		near_right.y += 0.5f;
		near_right.z += near_distance;
		
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(near_left, near_right);
		
		Vector3 far_left = near_left;
		far_left.z += far_distance - near_distance;
		
		Vector3 far_right = near_right;
		far_right.z += far_distance - near_distance;
		
		Gizmos.DrawLine(far_left, far_right);
	}

	private void FixedUpdate() {
		for (int i = 0; i < m_diamonds.Count; ++i) {
			Diamond diamond = m_diamonds[i];

			switch (diamond.State) {
			case Diamond.DiamondState.Setup:
				diamond.StateTimer += Time.fixedDeltaTime;
				// After more than one second this has the same effect as BeTriggered's Setup
				// branch.
				if (diamond.StateTimer > 1.0f) {
					diamond.transform.localPosition = diamond.m_startPosition;
					diamond.State = Diamond.DiamondState.Idle;
					diamond.DiamondRenderableObject.SetActive(true);
				}
				break;
			case Diamond.DiamondState.Idle:
				break;
			case Diamond.DiamondState.Moving:
				diamond.StateTimer += Time.fixedDeltaTime;
				// With TransitionTime 0.5, a timer of 0.25 lerps halfway. On arrival the piece
				// sparks, snaps to its target and starts falling from rest.
				if (diamond.StateTimer >= Diamond.TransitionTime) {
					diamond.AddSparkParticles();
					diamond.transform.localPosition = diamond.m_targetPosition;
					diamond.State = Diamond.DiamondState.Dropping;
					diamond.StateTimer = 0.0f;
					diamond.drop_velocity = 0.0f;
				}
				else {
					diamond.transform.localPosition = Vector3.Lerp (diamond.m_startPosition, diamond.m_targetPosition, diamond.StateTimer / Diamond.TransitionTime);
				}

				break;
			case Diamond.DiamondState.Dropping:

				// Velocity grows by 50 times the step, 1 per step at 0.02 s, up to 100. It is
				// applied as a distance per step, not scaled by time.
				diamond.drop_velocity += Diamond.FallAcceleration * Time.fixedDeltaTime;

				if(diamond.drop_velocity > Diamond.MaxFallVelocity)
					diamond.drop_velocity = Diamond.MaxFallVelocity;

				Vector3 drop_position = diamond.transform.position;
				drop_position.y = Mathf.Max(0.0f, drop_position.y - diamond.drop_velocity);
				diamond.transform.position = drop_position;

				// Landing happens on the step where y is clamped to 0, and the state then leaves
				// Dropping, so it runs once per piece.
				if(drop_position.y <= 0.0f) {
					// spawn on ground
					diamond.AddGroundParticles();
					GameEventManager.Instance.CameraShakePositional(Diamond.ShakeIntensityMax, drop_position);
					diamond.State = Diamond.DiamondState.Finish;

					if(!m_playedSFX) {
						PlaySFX(drop_position);
						m_playedSFX = true;
					}
				}
				break;
			case Diamond.DiamondState.Finish:
				// Runs on every fixed step while the piece stays in Finish.
				diamond.SetCollisionObjectsActive(true);
				break;
			}
		}
	}

	/// <summary>
	/// Distance is clamped up to 1000 and the sound plays only under 3000. Scaling falls from 1 to
	/// 0 over 1000 to 3000: at 1500 it is 0.75, which picks variant 2 at volume 0.4125. Variant 0
	/// plays below 1200 and variant 1 below 1400.
	/// </summary>
	private void PlaySFX (Vector3 current_pos) {
		float dist = (current_pos - Game.Instance.RunCamera.Camera.transform.position).magnitude;
		
		if(dist < 1000.0f) {
			dist = 1000.0f;
		}

		Audio.IPlayingAudioEvent playing_sound = null;

		if(LastFrameSoundPlayed != Time.frameCount && dist < 3000.0f) { //max hear distance
			float effect_scaling = 1.0f - (dist - 1000.0f) / 2000.0f;

			if(effect_scaling > 0.9f) { //more than medium drop
				playing_sound = AudioManager.Instance.PlaySFXWithParameter(FRAudioLibrary.Instance.Diamond, 0);
			} else if(effect_scaling > 0.8f) {
				playing_sound = AudioManager.Instance.PlaySFXWithParameter(FRAudioLibrary.Instance.Diamond, 1);
			} else {
				playing_sound = AudioManager.Instance.PlaySFXWithParameter(FRAudioLibrary.Instance.Diamond, 2);
			}

			playing_sound.Volume = effect_scaling * 0.55f;

			LastFrameSoundPlayed = Time.frameCount;	
		}
		
	}
}

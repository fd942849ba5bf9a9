/*
 * Shield part of an Enemy02: hits on it only play a sound, Open and Close slide it sideways by the
 * enemy's OpenScale, and Explode knocks it loose as a physics body. Start records its parent and
 * local pose so Restore can put it back after Explode.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Oblerio
{
	//////////////////// Enemy02Shield ////////////////////

	public class Enemy02Shield : MonoBehaviour, IHitHandler
	{
		Enemy02 enemy;
		AudioSource audio;
		Transform original_parent;
		Vector3 original_pos;
		Quaternion original_rot;
		Rigidbody rb;

		void Start()
		{
			original_parent = transform.parent;
			original_pos = transform.localPosition;
			original_rot = transform.localRotation;
			enemy = GetComponentInParent<Enemy02>();
			audio = GetComponentInParent<AudioSource>();
		}

		public bool ApplyHit( int source_id, HitSourceType source_type, Vector3 source, Vector3 direction, Vector3 point, int amount )
		{
			SoundManager.PlayRandom( audio, enemy.ShieldHits );
			return false;
		}

		public void Open()
		{
			// Open and Close shift by the same distance in opposite directions, so they cancel
			// when called in pairs.
			transform.position += -transform.right * enemy.OpenScale;
		}

		public void Close()
		{
			transform.position += transform.right * enemy.OpenScale;
		}

		public void Explode()
		{
			// Reattaches to the grandparent, keeping world pose, so the piece stops following the
			// enemy.
			if ( original_parent.parent != null ) transform.SetParent( original_parent.parent, true );
			else transform.parent = null;

			rb = gameObject.AddComponent<Rigidbody>();
			// Pushes toward local left with a random strength of 100 to 1999.
			rb.AddForce( -transform.right * Random.Range( 100, 2000 ) );
			rb.AddTorque( Random.Range( -90, 90 ), Random.Range( -90, 90 ), Random.Range( -90, 90 ) );
		}

		public void Restore()
		{
			// Drops the Rigidbody from Explode first, so physics stops moving the piece once it is
			// reparented.
			Destroy( rb );
			rb = null;
			transform.SetParent( original_parent, true );
			transform.localPosition = original_pos;
			transform.localRotation = original_rot;
		}
	}
}

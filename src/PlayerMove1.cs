using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{		
	// Move class for server side client-prediction
	public class PlayerMove1 : NetworkBehaviour
	{	
		// Basic movement
		public Transform Camera; // Must be super false!!!
		public Animator Model;
		public Rigidbody Rigidbody;
		public Transform MoveDirectionPoint;

		public float JumpSpeed = 8f;
		public float JumpSpeedDown = 5f;		
		public float Speed;
		public float SphereCastExt = 0.1f;
		public float Gravity = 2.0f;
		public float MoveDirectionDisplace = 7.0f;

		// Internal
		private Vector3 ground_normal;
		[HideInInspector]
		public bool IsGrounded;
		private float jump_power;
		private bool jump;

		/// <summary>
		/// None of these fields are used by code in this class.
		/// </summary>
		CapsuleCollider capsule;
	} // end class
} // end namespace

using System.Collections;
using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// An enemy behind shields that open and close in turn; killed, it throws them off, and they are put
	/// back when it comes out of the pool again.
	/// </summary>
	public class Enemy02 : Enemy
	{
		public AudioClip[] ShieldHits;
		public float OpenScale = 1f;

		Enemy02Shield[] shields;
		bool pooled;

		void Awake()
		{
			shields = GetComponentsInChildren<Enemy02Shield>();
			Destroyed += explode;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (pooled)
				foreach (var shield in shields)
					shield.Restore();
			StartCoroutine(open_close());
		}

		void OnDisable()
		{
			pooled = true;
		}

		void explode(Enemy enemy)
		{
			foreach (var shield in shields)
				shield.Explode();
		}

		IEnumerator open_close()
		{
			var wait = new WaitForSeconds(2f);
			while (true)
			{
				yield return wait;
				foreach (var shield in shields)
					shield.Open();
				yield return wait;
				foreach (var shield in shields)
					shield.Close();
			}
		}
	}
}

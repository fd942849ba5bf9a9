/*
 * Base for upgrade steps; AddConverter registers this with the ResetScene on the same object for
 * one version pair.
 */
using UnityEngine;

namespace Oblerio
{
	public abstract class VersionConverter : MonoBehaviour
	{
		public abstract void Exec();
		
		protected void AddConverter(string from, string to)
		{
			var reset = GetComponent<ResetScene>();
			reset.AddConverter(from, to, this);
		}
	}
}

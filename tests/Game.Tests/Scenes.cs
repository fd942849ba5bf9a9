/*
 * Base for engine tests: the static Host is reset before and after each test, and each test gets a
 * temporary PlayerPrefs file that is deleted at the end. The assembly attribute runs the tests one
 * at a time.
 */
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Oblerio.Tests
{
	/// Each test starts from an empty engine with its own PlayerPrefs file.
	public abstract class EngineTest : IDisposable
	{
		protected EngineTest ()
		{
			Host.Reset ();
			Host.PlayerPrefsFile = System.IO.Path.GetTempFileName ();
		}

		public virtual void Dispose ()
		{
			Host.Reset ();
			System.IO.File.Delete (Host.PlayerPrefsFile);
		}

		protected static GameObject Object (string name, Transform parent = null)
		{
			var go = new GameObject (name);
			if (parent != null) go.transform.SetParent (parent, false);
			return go;
		}
	}
}

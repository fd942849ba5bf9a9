using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Oblerio.Tests
{
	public class SceneBehaviourTests : EngineTest
	{
		[Fact]
		public void ToggleCamerasFreezesTimeAndSwapsCamerasOnFire1 ()
		{
			GameObject cam1 = null, cam2 = null;
			Host.Scene (() => {
				cam1 = Object ("Cam1");
				cam2 = Object ("Cam2");
				var toggle = Object ("Toggle").AddComponent<ToggleCameras> ();
				toggle.Cam1 = cam1;
				toggle.Cam2 = cam2;
			});
			Host.Frames (1);
			Assert.True (cam1.activeSelf);
			Assert.False (cam2.activeSelf);

			Host.SetButton ("Fire1", true);
			Host.Frames (1);
			Assert.Equal (0f, Time.timeScale);
			Assert.False (cam1.activeSelf);
			Assert.True (cam2.activeSelf);

			Host.SetButton ("Fire1", false);
			Host.Frames (1);
			Host.SetButton ("Fire1", true);
			Host.Frames (1);
			Assert.Equal (1f, Time.timeScale);
			Assert.Equal (0.02f, Time.fixedDeltaTime);
			Assert.True (cam1.activeSelf);
		}

		[Fact]
		public void ViewSizeSplitsTheScreenByTheLensDistance ()
		{
			Camera left = null, right = null;
			FibrumController.distanceBetweenLens = 0f;
			Host.Scene (() => {
				left = Object ("LCamera").AddComponent<Camera> ();
				left.gameObject.AddComponent<ViewSize> ();
				right = Object ("RCamera").AddComponent<Camera> ();
				right.gameObject.AddComponent<ViewSize> ();
			});
			Host.Frames (1);
			Assert.Equal (new Rect (0f, 0f, 0.5f, 1f), left.rect);
			Assert.Equal (new Rect (0.5f, 0f, 0.5f, 1f), right.rect);

			FibrumController.distanceBetweenLens = 0.06f;
			Host.Frames (2);
			Assert.Equal (new Rect (0.03f, 0.05f, 0.47f, 0.9f), left.rect);
			Assert.Equal (new Rect (0.5f, 0.05f, 0.47f, 0.9f), right.rect);
			FibrumController.distanceBetweenLens = 0f;
		}

		[Fact]
		public void StepByStepActivationLogsThenActivatesEachObjectInTurn ()
		{
			GameObject a = null, b = null;
			Text log = null;
			Host.Scene (() => {
				a = Object ("DoorA");
				b = Object ("DoorB");
				a.SetActive (false);
				b.SetActive (false);
				log = Object ("Log").AddComponent<Text> ();
				var steps = Object ("Steps").AddComponent<StepByStepActivation> ();
				steps.LogText = log;
				steps.Objects = new[] { a, b };
			});
			Host.Run (2.1f);
			Assert.Equal ("DoorA\n", log.text);
			Assert.False (a.activeSelf);
			Host.Run (2f);
			Assert.True (a.activeSelf);
			Assert.False (b.activeSelf);
			Host.Run (4f);
			Assert.Equal ("DoorA\nDoorB\n", log.text);
			Assert.True (b.activeSelf);
		}
	}
}

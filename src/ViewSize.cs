using UnityEngine;

namespace Oblerio
{
		public class ViewSize : MonoBehaviour
		{
				// Runtime convert one fullscreen window to the sides 
				// Use for Sharing Face Off 

				private float last_distanceBetweenLens;
				private Camera cam;

				void Start ()
				{
						cam = GetComponent<Camera> ();
						last_distanceBetweenLens = FibrumController.distanceBetweenLens;

						Setup ();
				}

				void FixedUpdate ()
				{
						// Polled each physics step, so a lens distance change applies within one
						// step.
						if (last_distanceBetweenLens != FibrumController.distanceBetweenLens) {
								// Change at runtime - update window
								last_distanceBetweenLens = FibrumController.distanceBetweenLens;
								Setup ();
						}														
				}

				void Setup ()
				{
						// 0 -- 720*720 full both eye 
						Rect r = cam.rect;

						// Zero lens distance means each eye takes an exact half of the screen.
						if (FibrumController.distanceBetweenLens == 0.0f) {
								// It's fullscreen
								if (gameObject.name == "RCamera") {
										// Right camera
										r.x = 0.5f;
										r.y = 0f;
										r.width = 0.5f;
										r.height = 1f;
								}
								if (gameObject.name == "LCamera") {
										// Left camera
										r.x = 0f;
										r.y = 0f;
										r.width = 0.5f;
										r.height = 1f;
								}
						} else {
								// It's not fullscreen
								if (gameObject.name == "RCamera") {
										// Right camera
										r.x = 0.5f;
										// Non-zero: each eye gets 0.47 width and 0.9 height with
										// margins, e.g. left spans x 0.03 to 0.5.
										r.y = 0.05f;
										r.width = 0.47f;
										r.height = 0.9f;
								}
								if (gameObject.name == "LCamera") {
										// Left camera
										r.x = 0.03f;
										r.y = 0.05f;
										r.width = 0.47f;
										r.height = 0.9f;
								}
						}

						cam.rect = r;
				}
		}
}

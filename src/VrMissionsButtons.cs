/*
 * Builds the mission grid: Start adds a fixed list of entries, and AddButton places an instance of
 * ButtonPrefab for each in row-major order, five per row, spaced by HorizontalSpacing and
 * VerticalSpacing with rows going downward. Each MissionButton fills in its button's level, SKU,
 * label and status line. Entries with no scene show BlockedImage, and entries with no text show
 * the Question element.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	public class VrMissionsButtons : MonoBehaviour
	{
		public GameObject ButtonPrefab;
		public float HorizontalSpacing;
		public float VerticalSpacing;
		public class MissionButton
		{
			public string Text;
			public string Scene;
			public string SKU;
			public string Note;
			public int Levels;

			public void Setup(StartVrMissionButton btn)
			{
				btn.Level = Scene;
				btn.SKU = SKU;
				
				// StartVrMissionButton also ignores clicks on these scene-less entries.
				btn.BlockedImage.enabled = string.IsNullOrEmpty(Scene);
				
				if (!String.IsNullOrEmpty(Text))
				{
					btn.Text.text = Text;
					btn.Question.enabled = false;
				}
				else
				{
					btn.Text.text = string.Empty;
					btn.Question.enabled = true;
				}
				
				// The status line takes Note first, then a level count when Levels is positive,
				// then a timer string for the scene.
				if (!String.IsNullOrEmpty(Note))
				{
					btn.Time.text = Note;
				}
				else if (Levels > 0)
				{
					btn.Time.text = MissionStats.GetLevelString(Scene, Levels);
				}
				else
				{
					btn.Time.text = MissionTimer.GetLevelTimeString(Scene, string.Empty);
				}
			}
		}

		void Start()
		{
			// Twenty-five entries fill five rows of five; blank entries become blocked slots
			// showing the Question element.
			AddButton(new MissionButton() { Scene="Collect01",      Text="Collect 1"                });
			AddButton(new MissionButton() { Scene="Collect02",      Text="Collect 2",   SKU="level_002"          });
			AddButton(new MissionButton() { Text="Collect 3",       Note="Work in Progress"         });
			AddButton(new MissionButton()                           );
			AddButton(new MissionButton()                           );

			AddButton(new MissionButton() { Scene="BreakThrough01", Text="Break\nThrough 1",    Levels=10   });
			AddButton(new MissionButton() { Scene="BreakThrough02", Text="Break\nThrough 2",    SKU="level_002"          });
			AddButton(new MissionButton()                           );
			AddButton(new MissionButton()                           );
			AddButton(new MissionButton()                           );

			AddButton(new MissionButton() { Scene="Survive01",      Text="Survive 1",   Levels=10   });
			AddButton(new MissionButton() { Scene="Survive02",      Text="Survive 2",   SKU="level_002"          });
			AddButton(new MissionButton()                           );
			AddButton(new MissionButton()                           );
			AddButton(new MissionButton()                           );

			AddButton(new MissionButton() { Scene="EnemyGallery",   Text="Enemy\nGallery", SKU="level_002"       });
			AddButton(new MissionButton()                           );
			AddButton(new MissionButton()                           );
			AddButton(new MissionButton()                           );
			AddButton(new MissionButton()                           );

			AddButton(new MissionButton()                           );
			AddButton(new MissionButton()                           );
			AddButton(new MissionButton()                           );
			AddButton(new MissionButton()                           );
			AddButton(new MissionButton()                           );
		}
		
		private void AddButton(MissionButton info)
		{
			var obj = Instantiate(ButtonPrefab) as GameObject;
			var button = obj.GetComponent<StartVrMissionButton>();
			
			// For debuging only!
			button.Text.text = x.ToString() + " : " + y.ToString();
			
			obj.transform.SetParent(transform);
			// Rows grow downward: the seventh button has x 1 and y 1 and sits at
			// (HorizontalSpacing, -VerticalSpacing).
			obj.transform.localPosition = new Vector3(x * HorizontalSpacing, y * -VerticalSpacing, 0);
			obj.transform.localScale = Vector3.one;
			
			// Setup replaces the coordinate text written above, since both of its branches set
			// Text.text.
			info.Setup(button);
			
			// After the fifth button in a row, x wraps to 0 and y moves to the next row.
			x++;
			if (x == 5)
			{
				y++;
				x = 0;
			}
		}
		
		/// <summary>
		/// Grid cursor for the next slot, carried between AddButton calls.
		/// </summary>
		int x = 0;
		int y = 0;
	}
}

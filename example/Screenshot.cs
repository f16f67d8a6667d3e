/*
 * Builds a text picture of the screen from four sources: visible labels, active buttons, checkers
 * and the theme background's child pieces. Each entry is stored with its screen position. The
 * entries are then sorted into rows from top to bottom and from left to right within a row, under
 * a first line naming the current Interface type.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// What is on screen, as text (there is no renderer): the current screen, each visible label's text,
/// each active button's screen rectangle, each checker on the board and each piece of the theme's animated
/// background (with its Animator state), top to bottom. Screen coordinates are pixels from the bottom-left
/// corner, as Input.mousePosition has them.
/// </summary>
public static class Screenshot
{
	public static string Describe()
	{
		var lines = new List<KeyValuePair<Vector2, string>>();
		foreach (Label label in Object.FindObjectsOfType<Label>())
		{
			TextMesh text = label.GetComponent<TextMesh>();
			// A label is skipped if it has no TextMesh, is inactive, has no enabled renderer, or
			// has empty text.
			if (text == null || !label.gameObject.activeInHierarchy || label.renderer == null || !label.renderer.enabled || string.IsNullOrEmpty(text.text)) continue;
			Vector2 p = CameraOf(label.gameObject).WorldToScreenPoint(label.transform.position);
			if (!OnScreen(p)) continue;
			// Newlines are escaped so each entry stays on one output line.
			lines.Add(new KeyValuePair<Vector2, string>(p, "label \"" + text.text.Replace("\n", "\\n") + "\" at " + P(p)));
		}
		foreach (ButtonCollider button in Object.FindObjectsOfType<ButtonCollider>())
		{
			if (!button.enabled || !button.gameObject.activeInHierarchy || button.vcam == null) continue;
			// The button's box is centred on its transform. The corners at -size/2 and +size/2 in
			// local space go to world space and then to the screen through the button's own vcam.
			Vector3 half = button.size * 0.5f;
			Vector2 a = button.vcam.WorldToScreenPoint(button.transform.TransformPoint(-half));
			Vector2 b = button.vcam.WorldToScreenPoint(button.transform.TransformPoint(half));
			// Min and Max put the corners in order whatever way the transform or camera flips
			// them.
			Vector2 min = Vector2.Min(a, b), max = Vector2.Max(a, b);
			// A button is kept if any part of its rectangle overlaps the screen, whereas a label
			// needs its own point on screen.
			if (max.x < 0 || max.y < 0 || min.x > Screen.width || min.y > Screen.height) continue;
			// The rectangle's centre is the sort position.
			lines.Add(new KeyValuePair<Vector2, string>((min + max) * 0.5f, "button " + button.name + " " + P(min) + "-" + P(max)));
		}
		foreach (Checker checker in Object.FindObjectsOfType<Checker>())
		{
			// Checkers with no player are skipped. There is no on-screen test, and the main camera
			// is always used.
			if (!checker.gameObject.activeInHierarchy || checker.player == null) continue;
			Vector2 p = MainCamera.mainCamera.WorldToScreenPoint(checker.transform.position);
			lines.Add(new KeyValuePair<Vector2, string>(p, "checker of " + checker.player.Name + " at " + P(p)));
		}
		AnimatedBG bg = SchemsManager.ins != null ? SchemsManager.ins.bg_object : null;
		if (bg != null && bg.gameObject.activeInHierarchy)
		{
			// Only direct children of the background object are listed.
			foreach (Transform piece in bg.transform)
			{
				if (!piece.gameObject.activeInHierarchy) continue;
				Vector2 p = CameraOf(piece.gameObject).WorldToScreenPoint(piece.position);
				if (p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height) continue;
				Animator animator = piece.GetComponent<Animator>();
				string state = animator != null ? Host.AnimatorState(animator) : null;
				// "(Clone)" is removed from the piece names. The Animator state is added only when
				// the piece has an Animator and Host gives a state.
				lines.Add(new KeyValuePair<Vector2, string>(p, "background " + piece.name.Replace("(Clone)", "") + " at " + P(p) + (state != null ? " (" + state + ")" : "")));
			}
		}
		var sb = new StringBuilder();
		sb.AppendLine("screen " + (Interface.currentInterface != null ? Interface.currentInterface.GetType().Name : "none"));
		// Rounding y puts entries on the same pixel row together. For example, y = 300.4 and y =
		// 299.6 both round to 300, and are then ordered by x.
		foreach (var l in lines.OrderByDescending(l => Mathf.Round(l.Key.y)).ThenBy(l => l.Key.x)) sb.AppendLine("  " + l.Value);
		return sb.ToString();
	}

	static bool OnScreen(Vector2 p)
	{
		// Points exactly on an edge, such as x = Screen.width, count as on screen.
		return p.x >= 0 && p.y >= 0 && p.x <= Screen.width && p.y <= Screen.height;
	}

	static Camera CameraOf(GameObject go)
	{
		// Objects on the interface layer are seen through the interface camera, and all others
		// through the main camera.
		return go.layer == InterfaceCamera.INTERFACE_LAYER ? InterfaceCamera.instance.camera : MainCamera.mainCamera;
	}

	static string P(Vector2 p)
	{
		// Rounds to whole pixels, for example "(640,360)".
		return string.Format(CultureInfo.InvariantCulture, "({0:0},{1:0})", p.x, p.y);
	}
}

// Stand-in for the TextGizmo editor helper (text labels drawn with gizmos; C2Collision's debug drawing): there
// is no editor view here, so it draws nothing.
using UnityEngine;

public class TextGizmo
{
    public static TextGizmo Instance = new TextGizmo();

    public void DrawText(Camera camera, Vector2 position, string text)
    {
    }
}

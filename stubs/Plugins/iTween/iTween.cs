// Stands in for iTween's DrawLine, the one iTween call the game makes (from a gizmo hook): it draws
// the line through the points with Gizmos.
using UnityEngine;

public static class iTween
{
    public static void DrawLine(Vector3[] line, Color color)
    {
        Gizmos.color = color;
        for (int i = 1; i < line.Length; i++)
        {
            Gizmos.DrawLine(line[i - 1], line[i]);
        }
    }
}

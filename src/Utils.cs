using UnityEngine;

public static class Utils
{
    static LevelFlow levelFlow;

    public static LevelFlow GetLevelFlow()
    {
        if (levelFlow == null)
            levelFlow = new LevelFlow();
        return levelFlow;
    }

    /// <summary>
    /// A random value between range.x and range.y.
    /// </summary>
    public static float RandomFromRange(Vector2 range)
    {
        return Random.Range(range.x, range.y);
    }

    /// <summary>
    /// Offsets the position along direction on a sine wave over time; amount scales the swing.
    /// </summary>
    public static Vector3 GetSineOffsetPosition(Vector3 position, Vector3 direction, float distance, float omega, float amount)
    {
        return position + direction * Mathf.Sin(Time.time * omega) * distance * amount;
    }

    /// <summary>
    /// Draws a flat circle with gizmos, for editor views.
    /// </summary>
    public static void DrawCircle(Vector3 center, float radius)
    {
        int segments = 16;
        Vector3 last = center + Vector3.forward * radius;
        for (int i = 1; i <= segments; i++)
        {
            float angle = i * Mathf.PI * 2f / segments;
            Vector3 next = center + new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle)) * radius;
            Gizmos.DrawLine(last, next);
            last = next;
        }
    }

    public static GameObject CreateObjectFromResources(string path, string name, Transform parent)
    {
        GameObject obj = Object.Instantiate((GameObject)Resources.Load(path), parent);
        obj.name = name;
        return obj;
    }

    /// <summary>
    /// Copies a UI template under parent, shown and with its own name.
    /// </summary>
    public static GameObject InstantiateUI(GameObject template, string name, Transform parent)
    {
        GameObject obj = Object.Instantiate(template, parent);
        obj.name = name;
        obj.SetActive(true);
        return obj;
    }
}

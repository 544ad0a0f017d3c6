/*
 * Keeps a ring buffer where m_cursor marks the next slot and m_count grows until it reaches
 * capacity. Slots fill from 0 before wrapping, so Average sums exactly the written ones. With
 * count 3, adding a, b, c, d leaves d, b, c. An empty buffer averages to zero, and Reset empties
 * it and adds one value.
 */
using UnityEngine;

/// <summary>
/// Average of the last values added, at most count of them.
/// </summary>
public class AverageVector2 {
    private Vector2[] m_values;
    private int m_count = 0;
    private int m_cursor = 0;

    public AverageVector2(int count) {
        m_values = new Vector2[count];
    }

    public void AddValue(Vector2 value) {
        m_values[m_cursor] = value;
        m_cursor = (m_cursor + 1) % m_values.Length;
        m_count = Mathf.Min(m_count + 1, m_values.Length);
    }

    public Vector2 Average() {
        Vector2 sum = Vector2.zero;
        for (int i = 0; i < m_count; i++) {
            sum += m_values[i];
        }
        return m_count == 0 ? sum : sum / m_count;
    }

    public void Reset(Vector2 value) {
        m_count = 0;
        m_cursor = 0;
        AddValue(value);
    }
}

/*
 * Bounded stack of full pixel snapshots, newest at index 0. PushState ignores arrays whose length
 * differs from width*height. Once the count reaches historySize it drops the oldest, so at most
 * historySize - 1 snapshots remain, 14 for the canvas's 15. PopState needs at least one snapshot.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomLiveryUndoSystem
{
	private int m_size;

	private int m_historySize;

	private List<Color[]> m_states;

	public CustomLiveryUndoSystem(int textureWidth, int textureHeight, int historySize)
	{
		m_size = textureWidth * textureHeight;
		m_historySize = historySize;
		m_states = new List<Color[]>(historySize);
	}

	public void PushState(Color[] state)
	{
		if (state.Length == m_size)
		{
			m_states.Insert(0, state);
			if (m_states.Count >= m_historySize)
			{
				m_states.RemoveAt(m_states.Count - 1);
			}
		}
	}

	public int UndoMovesAvailable()
	{
		return m_states.Count;
	}

	public Color[] PopState()
	{
		Color[] result = m_states[0];
		m_states.RemoveAt(0);
		return result;
	}
}

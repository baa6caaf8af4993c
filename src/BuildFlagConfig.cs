/*
 * Asset holding a serialized list of define symbol strings.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildFlagConfig : ScriptableObject
{
	public List<string> m_defineSymbols;
}

/*
 * Holds a list of hint preferences.
 */
using AlphaECS.Unity;
using System.Collections.Generic;

public class HintComponent : ComponentBehaviour
{
	public List<HintPreference> Preferences;
}

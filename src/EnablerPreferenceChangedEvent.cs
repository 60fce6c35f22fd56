/*
 * Carries an EnablerPreferenceReactiveProperty reference, handed to the constructor and stored in
 * a public field.
 */
using UniRx;
using UnityEngine;

public class EnablerPreferenceChangedEvent
{
	public EnablerPreferenceReactiveProperty Preference;

	public EnablerPreferenceChangedEvent(EnablerPreferenceReactiveProperty preference)
	{
		Preference = preference;
	}
}

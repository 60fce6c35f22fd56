/*
 * Extension method turning a Step value into a fixed name, backed by a table built in the static
 * constructor.
 */
using System.Collections.Generic;

public static class StepUtilities
{
	private static Dictionary<Step, string> IDStringTable;
	public static string AsString(this Step value)
	{
		// An unlisted value, such as a cast integer, throws KeyNotFoundException instead of
		// returning a name.
		return IDStringTable[value];
	}

	static StepUtilities()
	{
		IDStringTable = new Dictionary<Step, string>();
		{
			IDStringTable.Add(Step.None, "None");
			IDStringTable.Add(Step.Step1, "Step1");
			IDStringTable.Add(Step.Step2, "Step2");
			IDStringTable.Add(Step.Step3, "Step3");
			IDStringTable.Add(Step.Step4, "Step4");
			IDStringTable.Add(Step.Any, "Any");
		};
	}
}

/*
 * Extension method mapping each Stage value to a fixed name, using a table filled once in the
 * static constructor.
 */
using System.Collections.Generic;

public static class StageUtilities
{
	private static Dictionary<Stage, string> IDStringTable;
	public static string AsString(this Stage value)
	{
		// Throws KeyNotFoundException for any value missing from the table, such as an integer
		// cast to Stage.
		return IDStringTable[value];
	}

	static StageUtilities()
	{
		IDStringTable = new Dictionary<Stage, string>();
		{
			IDStringTable.Add(Stage.Stage1, "Stage1");
			IDStringTable.Add(Stage.Stage2, "Stage2");
			IDStringTable.Add(Stage.Stage3, "Stage3");
			IDStringTable.Add(Stage.Stage4, "Stage4");
			IDStringTable.Add(Stage.Stage5, "Stage5");
			IDStringTable.Add(Stage.Any, "Any");
		};
	}
}

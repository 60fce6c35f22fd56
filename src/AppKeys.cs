/*
 * Holds a shared static string key exposed as AppKeys.Version.
 */
using UnityEngine;

public static class AppKeys
{
	public static string Version = "Verion";
}

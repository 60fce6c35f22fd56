/*
 * Asset that holds string-to-string pairs in a dictionary, which starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "LanguagePack")]
public class LanguagePack : ScriptableObject {
	public Dictionary<string, string> LanguageDictionary = new Dictionary<string, string>();
}

/*
 * Exposes the string key Level through a static field.
 */
using UniRx;
using UnityEngine;
using AlphaECS.Unity;
using AlphaECS;
using Zenject;

public static class RecipeKeys
{
   public static string Level = "Level";
}

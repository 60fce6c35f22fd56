/*
 * Component holding a list of food types, which starts empty rather than null.
 */
using System.Collections.Generic;
using AlphaECS.Unity;
using SubjectNerd.Utilities;

public class FoodTypeCollectionComponent : ComponentBehaviour
{
    public List<FoodType> FoodTypes = new List<FoodType>();
}

/*
 * Converts Animator parameter names to integer ids once, when the class is first used, so callers
 * can pass ids to Animator setters instead of hashing strings on each call. Each field holds the
 * result of Animator.StringToHash on a literal name. That name must match the parameter on the
 * Animator Controller exactly, because a different spelling or case gives a different id and the
 * setter then finds no parameter. The fields are static and not readonly, so any code that assigns
 * one changes the id every later caller uses. Several field names differ from the string they
 * hash, so match controllers against the literal, not the field name.
 */
using UnityEngine;

public static class AnimatorParameters {
  public static int WatchingFridge = Animator.StringToHash("WatchingFridge");
  /// <summary>
  /// Hashes "ReactingToSelection", not the field's own spelling, so the controller parameter must
  /// use the literal.
  /// </summary>
  public static int ReactionToSelection = Animator.StringToHash("ReactingToSelection");
  public static int Walking = Animator.StringToHash("Walking");
  public static int Knocking = Animator.StringToHash("Knocking");
  public static int Sitting = Animator.StringToHash("Sitting");
  public static int WaitingForOrder = Animator.StringToHash("WaitingForOrder");
  public static int FollowFood = Animator.StringToHash("FollowFood");
  public static int CatchFood = Animator.StringToHash("CatchFood");
  public static int Swallow = Animator.StringToHash("Swallow");
  public static int Eat = Animator.StringToHash("Eat");
  public static int RejectFood = Animator.StringToHash("RejectFood");
  public static int Pay = Animator.StringToHash("Pay");
  public static int Agree = Animator.StringToHash("Agree");
  public static int Ordered = Animator.StringToHash("Ordered");
  public static int SeatPosition = Animator.StringToHash("SeatPosition");
  public static int CurrentAffectionLevel = Animator.StringToHash("CurrentAffectionLevel");
  public static int TotalAffectionLevel = Animator.StringToHash("TotalAffectionLevel");
  public static int SpicyLevel = Animator.StringToHash("SpicyLevel");
  public static int PepperLevel = Animator.StringToHash("PepperLevel");
  public static int SourLevel = Animator.StringToHash("SourLevel");
  public static int SaltyLevel = Animator.StringToHash("SaltyLevel");

  /// <summary>
  /// Kept as a string as well as a hash, for callers that need the parameter name itself rather
  /// than its id.
  /// </summary>
  public static string RandomReactionString = "RandomReaction";
  /// <summary>
  /// Built from the string field above, so changing that string also changes this id.
  /// </summary>
  public static int RandomReaction = Animator.StringToHash(RandomReactionString);
  public static int Mouth = Animator.StringToHash("Mouth");
  public static int Eyes = Animator.StringToHash("Eyes");
  public static int NeckX = Animator.StringToHash("NeckX");
  public static int NeckY = Animator.StringToHash("NeckY");
  /// <summary>
  /// Hashes "FoodType"; the controller parameter is named by the literal, not by the field.
  /// </summary>
  public static int FoodAffordance = Animator.StringToHash("FoodType");
  public static int Face = Animator.StringToHash("Face");
  public static int MovementDirection = Animator.StringToHash("MovementDirection");
  public static int WaitForFood = Animator.StringToHash("WaitForFood");
  public static int Temper = Animator.StringToHash("Temper");
  /// <summary>
  /// Hashes the short name "Angle", so it matches any controller that has a parameter with that
  /// name.
  /// </summary>
  public static int WaterAngle = Animator.StringToHash("Angle");
  public static int Oil = Animator.StringToHash("Oil");
  public static int Intensity = Animator.StringToHash("Intensity");
  /// <summary>
  /// Hashes "State", so it gives the same id as any other field or controller parameter using that
  /// name.
  /// </summary>
  public static int BBQState = Animator.StringToHash("State");
  public static int Power = Animator.StringToHash("Power");
  /// <summary>
  /// Hashes "LiquidHeight", not "HeightAnimation".
  /// </summary>
  public static int HeightAnimation = Animator.StringToHash("LiquidHeight");
  public static int ProcessedPercentage = Animator.StringToHash("ProcessedPercentage");
  /// <summary>
  /// Unlike the others, the literal starts with a lowercase letter, and the controller parameter
  /// must match that case.
  /// </summary>
  public static int FallOilRatio = Animator.StringToHash("fallOilRatio");

  public static int X = Animator.StringToHash("X");
  public static int Y = Animator.StringToHash("Y");
  public static int IsMoving = Animator.StringToHash("IsMoving");
  public static int IsStirFry = Animator.StringToHash("IsStirFry");
  public static int IsOn = Animator.StringToHash("IsOn");
  public static int IsHinting = Animator.StringToHash("IsHinting");
  public static int IsOpen = Animator.StringToHash("IsOpen");
  public static int IsSelected = Animator.StringToHash("IsSelected");
  public static int IsNotified = Animator.StringToHash("IsNotified");
  public static int IsConfirming = Animator.StringToHash("IsConfirming");
  public static int IsEmptying = Animator.StringToHash("IsEmptying");
  public static int IsSmoothie = Animator.StringToHash("IsSmoothie");
  public static int IsPouring = Animator.StringToHash("IsPouring");
  public static int Add = Animator.StringToHash("Add");
  public static int Replace = Animator.StringToHash("Replace");
  public static int Drag = Animator.StringToHash("Drag");
  public static int Back = Animator.StringToHash("Back");
  public static int Spawn = Animator.StringToHash("Spawn");
  public static int Melt = Animator.StringToHash("Melt");
  public static int MeltCheese = Animator.StringToHash("MeltCheese");
  public static int Confirming = Animator.StringToHash("Confirming");
  public static int Afford = Animator.StringToHash("Afford");
  public static int CannotAfford = Animator.StringToHash("CannotAfford");
  public static int Percent = Animator.StringToHash("Percent");
  public static int Stars = Animator.StringToHash("Stars");
  public static int HasUnlocked = Animator.StringToHash("HasUnlocked");
  public static int HasAdded = Animator.StringToHash("HasAdded");
}

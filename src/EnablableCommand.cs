/*
 * Serializable instruction naming an enablable type, an animator command for it, and a minimum and
 * maximum delay held in a Vector2.
 */
using System;
using UnityEngine;

[Serializable]
public class EnablableCommand {
  public EnablableType Type;
  public AnimatorCommands Command;
  public Vector2 DelayMinMax;

  public EnablableCommand( EnablableType type, AnimatorCommands command, Vector2 delayMinMax ) {
    Type = type;
    Command = command;
    DelayMinMax = delayMinMax;
  }
}

using System;

/// <summary>
/// Marks a field that tunes a tutorial.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class TutorialAttribute : Attribute {
}

using UnityEngine;

/// <summary>
/// Marks a string field as the name of a text to show rather than the text itself.
/// </summary>
public class NamedTextAttribute : PropertyAttribute
{
	
}

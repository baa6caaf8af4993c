using UnityEngine;

/// <summary>
/// Marks a string field as the key of a named text in the language catalogue.
/// </summary>
public class NamedTextAttribute : PropertyAttribute {
}

/*
 * Marks a serialized field that the inspector shows but does not let edit.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
}

/*
 * Empty Unity property attribute tagging serialized strings that name attribution events.
 */
using UnityEngine;

public class AdjustEventReferenceAttribute : PropertyAttribute
{

}

/*
 * Declares an empty Unity property attribute with no fields or behaviour of its own.
 */
using UnityEngine;

public class IAPReferenceAttribute : PropertyAttribute
{
	
}

/*
 * Declares an empty component with no fields or methods of its own.
 */
using UnityEngine;
using System.Collections;
using Hashtable = System.Collections.Hashtable;

public class DontTranslate : MonoBehaviour {
	
}

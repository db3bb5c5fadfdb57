/*
 * Declares a behaviour with no members of its own.
 */
using UnityEngine;

public class powerUp : MonoBehaviour
{
}

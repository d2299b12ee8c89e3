using UnityEngine;

/// <summary>
/// The slot machine of scene "3x3", which is not in this code; Main sets which of its games is played.
/// </summary>
public class Spinner2 : MonoBehaviour
{
	public static bool norm, high, vipSlot;
}

/*
 * Holds a settable sandbox flag, which the scene's State reports.
 */
using UnityEngine;

public class Watch : MonoBehaviour
{
	public bool Sandboxed { get; set; }
}

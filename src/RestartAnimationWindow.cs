/*
 * Has empty Start and Update methods, so it adds no behaviour.
 */
using UnityEngine;
using MEC;

public class RestartAnimationWindow : MonoBehaviour
{
	void Start ()
    {
	    
	}
	
	void Update ()
    {
	
	}
}

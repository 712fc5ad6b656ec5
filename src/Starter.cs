/*
 * Empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class Starter : MonoBehaviour {

	void Start () {}
	
	void Update () {}
}

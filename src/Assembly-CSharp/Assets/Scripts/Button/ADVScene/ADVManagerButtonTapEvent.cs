/*
 * Declares a MonoBehaviour whose Start and Update are empty, so it does nothing at run time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ADVManagerButtonTapEvent : MonoBehaviour{
	void Start()
	{
	}
	void Update()
	{
	}

}

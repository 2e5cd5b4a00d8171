/*
 * Start and Update have empty bodies, so attaching this component has no effect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PushAction : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}
}

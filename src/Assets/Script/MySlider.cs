/*
 * Subclasses the UI Slider without adding behavior; both callbacks are empty.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MySlider : Slider{

    void Start()
    {

    }

    void Update()
    {

    }
}

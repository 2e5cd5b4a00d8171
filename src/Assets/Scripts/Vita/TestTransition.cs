/*
 * Drives a mask-cutout transition through a material's _AlphaRange and mask-texture properties,
 * blitting into a render texture. After each change, the Mask component is toggled off and on to
 * force the masked UI to refresh. Each frame, Update points _tex at the render texture and blits
 * through the material. The test coroutine waits three seconds, then raises the range by 0.03 per
 * frame until it passes 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestTransition : MonoBehaviour
{
	[SerializeField]
	private Material _material;
    [SerializeField]
	private Material _testmaterial;
    [SerializeField]
	private RenderTexture _rendertex;
	
	[SerializeField]
	private Texture _tex;
	
	[SerializeField]
	private Canvas _canvas;

	[Range(0f,1f)]
	public float alpharange = 0;


	/// <summary>
	/// Setting Range writes both the value and the mask texture to the material, then refreshes the
	/// Mask.
	/// </summary>
	public float Range
	{
		get
		{
			return alpharange;
		}
		set
		{
			alpharange = value;

			_material.SetFloat("_AlphaRange", alpharange);
			_material.SetTexture("_MaskTexture", _tex);
			Mask maskaaa = GetComponent<Mask>();
			// Disabling and re-enabling the Mask makes it rebuild with the updated material.
			maskaaa.enabled = false;
			maskaaa.enabled = true;
		}
	}
	private void Start()
	{
		_material.SetTexture("_MaskTex", _tex);
		_material.SetFloat("_AlphaRange", 0.0f);
	}

	private void Update()
	{
		// From the first frame onward, _tex refers to the render texture, so later SetTexture
		// calls on _tex pass the render texture.
		_tex = _rendertex;
		_material.SetTexture("_BlendTex", _tex);
		Graphics.Blit(_tex, _rendertex, _material);
		Mask mask = GetComponent<Mask>();
		mask.enabled = false;
		mask.enabled = true;
	}

	IEnumerator test()
	{
		float range = 0.0f;
	
		yield return new WaitForSeconds(3.0f);
		GetComponent<RawImage>().enabled = true;
		_material.SetTexture("_MaskTex", _tex);		
		while (true)
		{
			_material.SetFloat("_AlphaRange", range);
			Graphics.Blit(_tex, _rendertex, _material);
			Mask mask = GetComponent<Mask>();
			mask.enabled = false;
			mask.enabled = true;
			// About 34 frames: after 34 increments the range reaches 1.02 and the loop ends.
			range += 0.03f;
			alpharange = range;
			if (range > 1.0f)
			{
				yield break;
			}
			yield return null;
		}

	}

	/// <summary>
	/// Same work as the Range setter plus a blit, without storing the value in alpharange.
	/// </summary>
	private void UpdateMaskCutout(float range)
	{
		_material.SetFloat("_AlphaRange", range);
		_material.SetTexture("_MaskTexture", _tex);
		Graphics.Blit(_tex, _rendertex, _material);
		Mask mask = GetComponent<Mask>();
		mask.enabled = false;
		mask.enabled = true;
	}
}

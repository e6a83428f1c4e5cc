/*
 * Makes a set of renderers flash for a limited time. Enabling the component swaps in the blinking
 * materials, and Update fades their alpha along a looping curve. After timeBlinking seconds it
 * disables itself, and that restores the original materials.
 */
using System;
using UnityEngine;

public class Blinking : MonoBehaviour 
{
	[Serializable]
	public class BlinkingData
	{
		public Material[] originalMaterials;
		public Material[] blinkingMaterials;
		public Renderer renderer;
		public Color bufferColor;

		public void SetOriginalMaterials()
		{
			renderer.sharedMaterials = originalMaterials;
		}

		public void SetBlinkingMaterials()
		{
			renderer.sharedMaterials = blinkingMaterials;
		}

		public void Blinking( float blinkingAlpha )
		{
			foreach (var item in blinkingMaterials) 
			{
				// Only the alpha comes from the curve; the colour channels stay as set in
				// bufferColor, and the material assets themselves are changed.
				bufferColor.a = blinkingAlpha;
				item.color = bufferColor;
			}
		}
	}

	public AnimationCurve blinkAnimationCurve;

	public float loopTime = 1f;
	public float timeBlinking = 5f;
	float timeStart;
	public BlinkingData[] blinkingData;
	float lastTime;

	public static bool isEnabled;

	void OnEnable()
	{
		isEnabled = true;
		foreach (var item in blinkingData) 
		{
			item.SetBlinkingMaterials();
		}
		timeStart = Time.time;
	}

	void OnDisable()
	{
		isEnabled = false;
		foreach (var item in blinkingData) 
		{
			item.SetOriginalMaterials();
		}
	}

	void Update()
	{
		foreach (var item in blinkingData) 
		{
			var blinkingAlpha = blinkAnimationCurve.Evaluate( Time.time - timeStart );
			item.Blinking(blinkingAlpha);
		}
		// Restarts the curve after loopTime seconds, so the curve is sampled only from 0 to about
		// loopTime.
		if ( Time.time - timeStart > loopTime )
		{
			timeStart = Time.time;
		}

		lastTime += Time.deltaTime;

		if ( lastTime >= timeBlinking )
		{
			lastTime = 0.0f;
			enabled = false;
		}
	}
}

/*
 * Controls the tint color of one armor LED mesh: steady, blinking, off, or back to its starting
 * color. A single coroutine handle lets any new command stop a running blink first.
 */
using System.Collections;
using BRIREREL;
using UnityEngine;
namespace Base.CONTROL
{
	public class VirtualLED : MonoBehaviour
	{
		public BRIRERELArmorLED LedID;

		private Material _material;

		private Color oldColor;

		private IEnumerator colorCoroutine;

		public Color color => _material.GetColor("_TintColor");

		private void Awake()
		{
			_material = GetComponent<MeshRenderer>().material;
			// The starting tint is kept as the color SetLEDColorReset returns to.
			oldColor = _material.GetColor("_TintColor");
		}

		public void SetLEDColor(Color color)
		{
			if (colorCoroutine != null)
			{
				StopCoroutine(colorCoroutine);
			}
			_material.SetColor("_TintColor", color);
		}

		public void SetLEDColor(ushort time, Color color)
		{
			if (colorCoroutine != null)
			{
				StopCoroutine(colorCoroutine);
			}
			colorCoroutine = StartSetLEDColor(time, color);
			StartCoroutine(colorCoroutine);
		}

		/// <summary>
		/// time is one full blink period in milliseconds, half lit and half fully transparent, so
		/// 1000 gives 0.5 s each. The blink runs until another command stops it.
		/// </summary>
		private IEnumerator StartSetLEDColor(ushort time, Color color)
		{
			float t = (float)time / 1000f / 2f;
			while (true)
			{
				_material.SetColor("_TintColor", color);
				yield return new WaitForSeconds(t);
				_material.SetColor("_TintColor", new Color(255f, 255f, 255f, 0f));
				yield return new WaitForSeconds(t);
			}
		}

		public void SetLEDColorClose()
		{
			if (colorCoroutine != null)
			{
				StopCoroutine(colorCoroutine);
			}
			_material.SetColor("_TintColor", new Color(255f, 255f, 255f, 0f));
		}

		public void SetLEDColorReset()
		{
			if (colorCoroutine != null)
			{
				StopCoroutine(colorCoroutine);
			}
			_material.SetColor("_TintColor", oldColor);
		}
	}
}

/*
 * Turns a candle on or off by playing or stopping its optional flame particles and by restoring or
 * blacking out its first material's emission colour.
 */
using UnityEngine;

public class Candle : MonoBehaviour {

	public Renderer candleRenderer;

	private Material candleMat;

	private Color startEmissive;

	public ParticleSystem flameParticles;

	public bool startOn;

	void Start () {
		candleMat = candleRenderer.materials[0];
		// Cached so that SetCandle can restore the original glow after it has been set to black.
		startEmissive = candleMat.GetColor("_EmissionColor");

		SetCandle(startOn);
	}

	public void SetCandle(bool on){
		if(on){
			if(flameParticles != null) flameParticles.Play();
			candleMat.SetColor("_EmissionColor", startEmissive);
		}else{
			if(flameParticles != null) flameParticles.Stop();
			candleMat.SetColor("_EmissionColor", Color.black);
		}
	}
}

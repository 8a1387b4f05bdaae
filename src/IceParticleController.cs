/*
 * Stretches the particle emitter over the whole active terrain and retunes it whenever the online
 * game reports a new wind direction or strength. It hooks the static wind events in Start and
 * removes them in OnDestroy, so the static events never call a destroyed object.
 */
using UnityEngine;

public class IceParticleController : MonoBehaviour {

	private Terrain terrain;
	private ParticleSystem particles;

	void Start() {
		terrain = Terrain.activeTerrain;
		particles = GetComponent<ParticleSystem>();

		// Uses only the terrain size, not the terrain's own position, to centre and scale the
		// emitter 2 units up.
		transform.position = new Vector3(terrain.terrainData.size.x / 2, 2, terrain.terrainData.size.z / 2);
		transform.localScale = new Vector3(terrain.terrainData.size.x, 1, terrain.terrainData.size.z);

		OnlineGameManager.onWindDirChange += WindDirChange;
		OnlineGameManager.onWindStrChange += WindStrChange;
	}
	void OnDestroy() {
		OnlineGameManager.onWindDirChange -= WindDirChange;
		OnlineGameManager.onWindStrChange -= WindStrChange;
	}

	private void WindDirChange(short direction) {
		// Resetting the rotation first makes the turn absolute rather than cumulative. The 180
		// offset faces the emitter opposite the reported direction value.
		transform.rotation = Quaternion.identity;
		transform.Rotate(Vector3.up * (180 + direction));
	}
	private void WindStrChange(short strength) {
		particles.startLifetime = strength;
		particles.startSpeed = strength * 1.5f;
		ParticleSystem.EmissionModule emission = particles.emission;
		ParticleSystem.MinMaxCurve rate = emission.rate;
		// Minimum and maximum are equal, so the rate is constant; for example, strength 3 gives
		// lifetime 3, speed 4.5 and 30 particles per second.
		rate.constantMax = 10 * strength;
		rate.constantMin = rate.constantMax;
		emission.rate = rate;
	}
}

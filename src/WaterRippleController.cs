/*
 * Spawns single ripple particles on the water at a fixed height, with opacity set by strength.
 * They can be emitted at once, after a delay, or repeatedly over a time span.
 */
using UnityEngine;
using System.Collections;

public class WaterRippleController : MonoBehaviour
{
    const float DEFAULT_STRENGTH = 0.5f;
    
    [SerializeField]
    private ParticleSystem particles;

    Color col = Color.white;
    WaitForSeconds emitInterval = new WaitForSeconds(0.08f);

	public void Emit( Vector3 position, float strength = DEFAULT_STRENGTH )
	{
        // Opacity is strength squared. For example, the default 0.5 gives 0.25. The col field is
        // reused by every call.
        col.a = strength * strength;
        // Height is forced to 0.6, whatever height is passed in.
        position.y = 0.6f;
        ParticleSystem.EmitParams par = new ParticleSystem.EmitParams
        {
            position = position,
            rotation3D = Vector3.zero,
            startLifetime = particles.startLifetime,
            startColor = col
        };
		particles.Emit( par, 1 );          
	}

    public void DelayedEmit(Vector3 position, float delay, float strength = DEFAULT_STRENGTH)
    {
        StartCoroutine(DelayEmit(position, delay, strength));
    }

    IEnumerator DelayEmit(Vector3 pos, float delay, float strength)
    {
        yield return new WaitForSeconds(delay);
        Emit(pos, strength);
    }
        
    public void ConstantEmit(Vector3 pos, float time, float strength = DEFAULT_STRENGTH)
	{
		StartCoroutine(EmitParticles(pos, time, strength));
	}    

	IEnumerator EmitParticles(Vector3 pos, float time, float strength)
	{
		// A time of zero or less emits nothing.
		while (time > 0 )
		{
			Emit(pos, strength);
			// The second ripple is offset randomly by up to 1.5 on x and z.
			Emit(pos + new Vector3(Random.value - 0.5f, 0, Random.value - 0.5f)*3, strength);
			float stepStart = Time.time;
			yield return emitInterval;
			// Subtracts the actual time that passed, not 0.08, because the wait may run long. For
			// example, 0.5 s gives about 7 rounds, or 14 ripples.
			time -= Time.time - stepStart;
		}
	}

}

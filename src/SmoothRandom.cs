/*
 * Samples one lazily created, shared FractalNoise at a coordinate driven by Time.time. Each result
 * therefore depends only on elapsed game time, the speed argument and the fixed noise parameters.
 */
using UnityEngine;

public class SmoothRandom
{
	static FractalNoise s_Noise;
	
	public static Vector3 GetVector3 (float speed)
	{
		float now = Time.time * 0.01f * speed;
		return new Vector3 (
			Get().HybridMultifractal(now, 15.73f, 0.58f),
			Get().HybridMultifractal(now, 63.94f, 0.58f),
			Get().HybridMultifractal(now, 0.2f,   0.58f)
		);
	}
	
	public static float Get(float speed)
	{
		// The extra 0.01 below makes this coordinate move 100 times slower than GetVector3's at
		// the same speed: speed 1 at 100 s gives 0.01 here versus 1 there.
		float now = Time.time * 0.01f * speed;
		return Get()
			.HybridMultifractal(now*0.01f, 15.7f, 0.65f);
	}
	
	static FractalNoise Get ()
	{
		if (s_Noise == null)
			s_Noise = new FractalNoise(1.27f, 2.04f, 8.36f);
		
		return s_Noise;
	}
}

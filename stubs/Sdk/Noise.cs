// Stand-in for the Perlin and FractalNoise helpers of Unity's procedural examples: gradient noise
// (Ken Perlin's improved noise) and Musgrave's hybrid multifractal built on it.
using System;

public class Perlin
{
	readonly int[] m_p = new int[512];

	public Perlin() : this(0) { }
	public Perlin(int seed)
	{
		int[] perm = new int[256];
		for (int i = 0; i < 256; i++) perm[i] = i;
		Random r = new Random(seed);
		for (int i = 255; i > 0; i--) { int j = r.Next(i + 1); int t = perm[i]; perm[i] = perm[j]; perm[j] = t; }
		for (int i = 0; i < 512; i++) m_p[i] = perm[i & 255];
	}

	static double Fade(double t) { return t * t * t * (t * (t * 6 - 15) + 10); }
	static double Lerp(double t, double a, double b) { return a + t * (b - a); }
	static double Grad(int hash, double x, double y, double z)
	{
		int h = hash & 15;
		double u = h < 8 ? x : y, v = h < 4 ? y : (h == 12 || h == 14 ? x : z);
		return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
	}

	/// <summary>Noise in about [-1, 1].</summary>
	public float Noise(float fx, float fy, float fz)
	{
		double x = fx, y = fy, z = fz;
		int X = (int)Math.Floor(x) & 255, Y = (int)Math.Floor(y) & 255, Z = (int)Math.Floor(z) & 255;
		x -= Math.Floor(x); y -= Math.Floor(y); z -= Math.Floor(z);
		double u = Fade(x), v = Fade(y), w = Fade(z);
		int A = m_p[X] + Y, AA = m_p[A] + Z, AB = m_p[A + 1] + Z, B = m_p[X + 1] + Y, BA = m_p[B] + Z, BB = m_p[B + 1] + Z;
		return (float)Lerp(w,
			Lerp(v, Lerp(u, Grad(m_p[AA], x, y, z), Grad(m_p[BA], x - 1, y, z)), Lerp(u, Grad(m_p[AB], x, y - 1, z), Grad(m_p[BB], x - 1, y - 1, z))),
			Lerp(v, Lerp(u, Grad(m_p[AA + 1], x, y, z - 1), Grad(m_p[BA + 1], x - 1, y, z - 1)), Lerp(u, Grad(m_p[AB + 1], x, y - 1, z - 1), Grad(m_p[BB + 1], x - 1, y - 1, z - 1))));
	}
	public float Noise(float x, float y) { return Noise(x, y, 0f); }
}

public class FractalNoise
{
	readonly Perlin m_noise = new Perlin();
	readonly float[] m_exponents;
	readonly float m_fLacunarity, m_fOctaves;

	public FractalNoise(float inH, float inLacunarity, float inOctaves)
	{
		m_fLacunarity = inLacunarity;
		m_fOctaves = inOctaves;
		m_exponents = new float[(int)inOctaves + 1];
		float frequency = 1f;
		for (int i = 0; i < m_exponents.Length; i++)
		{
			m_exponents[i] = (float)Math.Pow(frequency, -inH);
			frequency *= inLacunarity;
		}
	}

	public float HybridMultifractal(float x, float y, float offset)
	{
		float result = (m_noise.Noise(x, y) + offset) * m_exponents[0];
		float weight = result;
		x *= m_fLacunarity; y *= m_fLacunarity;
		int i;
		for (i = 1; weight > 0.001f && i < (int)m_fOctaves; i++)
		{
			if (weight > 1f) weight = 1f;
			float signal = (m_noise.Noise(x, y) + offset) * m_exponents[i];
			result += weight * signal;
			weight *= signal;
			x *= m_fLacunarity; y *= m_fLacunarity;
		}
		float remainder = m_fOctaves - (int)m_fOctaves;
		if (remainder != 0f) result += remainder * (m_noise.Noise(x, y) + offset) * m_exponents[i];
		return result;
	}
}

/*
 * Draws an animated lightning line between two tiles by repositioning a particle system's
 * particles every frame. CreateAndShow instantiates the prefab and records both tiles. LateUpdate
 * follows the tiles, grows the tip toward the end, and on arrival shows the end effect and
 * notifies the end tile. delayRemoveEffect destroys the whole object later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LightningBolt : MonoBehaviour {
	public ParticleSystem	lineParticleSystem;
	public GameObject		endEffectGameObject;

	private Vector3         m_startPos;

	private Vector3         m_endPos;

	private ParticleSystem.Particle[] mLineParticles;

	private GameObject		m_effectGo;

    /// <summary>
    /// True once the tip has reached the end; cleared when either tile moves more than 0.01, which
    /// restarts growth.
    /// </summary>
    public bool             m_bShowEndEffect;

    private SODA.Tile       m_startTile;
    private SODA.Tile       m_endTile;

    private float           speed = 18.0f;

    private Vector3         mTempEnd = new Vector3(0,0,0);

	private Perlin mNoise = new Perlin();

	public static LightningBolt CreateAndShow(SODA.Tile startTile, SODA.Tile endTile, Transform parent)
    {
        Vector3 pos = startTile.transform.position;
        GameObject effectGo = Resources.Load<GameObject>("prefabs/effects/LightBolt");
        GameObject go = GameObject.Instantiate(effectGo, pos, Quaternion.identity);
		// worldPositionStays is false, so the start position given to Instantiate becomes the
		// local position under parent.
		go.transform.SetParent(parent, false);
		LightningBolt	bolt = go.GetComponent<LightningBolt>();
        bolt.m_startPos = startTile.transform.position;
        bolt.m_endPos = endTile.transform.position;
		bolt.m_effectGo = go;
		bolt.m_startTile = startTile;
        bolt.m_endTile = endTile;
		bolt.InitAndShow();

		return bolt;
	}

	void InitAndShow() {
		if (m_effectGo == null)	return;

		lineParticleSystem = m_effectGo.transform.Find("Line").gameObject.GetComponent<ParticleSystem>();
		endEffectGameObject = m_effectGo.transform.Find("EndEffect").gameObject;

		// The buffer is sized to the system's maximum so GetParticles can return every live
		// particle.
		mLineParticles = new ParticleSystem.Particle[lineParticleSystem.maxParticles];
        mTempEnd = m_startPos;
		endEffectGameObject.SetActive (false);
	}

	void Start()  {
	}

	void LateUpdate()
	{
		if (m_effectGo == null)	return;

		int amt = lineParticleSystem.GetParticles(mLineParticles);

        // A tile that moved since the last frame makes the bolt grow again toward its new place.
        if (m_startTile != null)
        {
            if (((Vector3.Distance(m_startTile.transform.position, m_startPos)) > 0.01f) && m_bShowEndEffect ) {
				m_bShowEndEffect = false;
			}
            m_startPos = m_startTile.transform.position;
        }
        if (m_endTile != null)
        {
            if (((Vector3.Distance(m_endTile.transform.position, m_endPos)) > 0.01f) && m_bShowEndEffect)
            {
				m_bShowEndEffect = false;
			}
            m_endPos = m_endTile.transform.position;
        }
        Vector3 startPos = m_startPos;
        Vector3 endPos = m_endPos;
        if (!m_bShowEndEffect)
        {
            // If start and end coincide, the direction is zero and the distance check below
            // succeeds at once.
            Vector3 normalDir = Vector3.Normalize(endPos - startPos);
            mTempEnd += normalDir * speed * Time.deltaTime;
            if (Vector3.Distance(startPos, mTempEnd) >= Vector3.Distance(startPos, endPos))
            {
                m_bShowEndEffect = true;
                // The tip snaps to the end, and the arrival call below runs again each time growth
                // completes after a tile moves.
                mTempEnd = endPos;
                //没有互动 
                if (m_endTile != null && m_endTile.m_useProp5ReplaceProp == null)
                {
					endEffectGameObject.SetActive(true);
					endEffectGameObject.transform.position = endPos;
                }
                //圆球连接后，可能进行炸弹引爆
                if(m_endTile != null)
                    m_endTile.prop5LightningBoltArriveTarget();
            }
        }
        else
        {
			endEffectGameObject.transform.position = endPos;
        }

		Vector3 delta = mTempEnd - startPos;
		
		float perlinDeltaTime = (Time.time) * 0.1365143f;
		float perlinDeltaTime2 = (Time.time) * 1.21688f;
		float perlinDeltaTime3 = (Time.time) * 2.5564f;

		for (int i = 0; i < amt; i ++) {
			// Particles are spread evenly from start to the current tip, with particle i at
			// fraction i/amt.
			Vector3 pos = startPos + delta * i / amt;
			
			float effectAmountBasedOnDistance = 1;
			// The last nine particles scale their x and y noise down: particle amt-1 gets 0.1 and
			// particle amt-9 gets 0.9.
			if (amt - i < 10)
				effectAmountBasedOnDistance = (0.1f * (amt - i));
			
			Vector3 position = new Vector3(mNoise.Noise(perlinDeltaTime + pos.x, perlinDeltaTime + pos.y, perlinDeltaTime + pos.z) * 0.7f * effectAmountBasedOnDistance,
			                               mNoise.Noise(perlinDeltaTime2 + pos.x, perlinDeltaTime2 + pos.y, perlinDeltaTime2 + pos.z) * 0.4f * effectAmountBasedOnDistance,
			                               mNoise.Noise(perlinDeltaTime3 + pos.x, perlinDeltaTime3 + pos.y, perlinDeltaTime3 + pos.z));
			// The offset grows with i/amt and is halved, so the first particle stays on the start
			// point and the wobble increases toward the tip.
			pos += position * (i/(float)amt) * 0.5f;
			
			mLineParticles[i].position = pos;
		}
		
		lineParticleSystem.SetParticles(mLineParticles, amt);
	}

	private void removeEffect()
	{
		// m_effectGo is the object this component sits on, so the bolt and its children are
		// destroyed together.
		Object.Destroy(m_effectGo);
		m_effectGo = null;
	}
	
	IEnumerator delayDelEffect(float ftime) {
		yield return new WaitForSeconds(ftime);
		removeEffect();
	}
	
	public void delayRemoveEffect(float ftime) {
		StartCoroutine(delayDelEffect(ftime));
	}
}

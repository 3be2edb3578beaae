/*
 * Drives a wheel animation effect that follows a tile. CreateAndShow spawns the prefab offset from
 * the tile, and Update keeps that offset every frame, destroying the effect once the tile
 * reference becomes null. playWheelRotateEffect sets the animator's rotate flag. A coroutine
 * clears the flag and restores the default state 0.2 seconds later, and repeat calls are ignored
 * while rotating.
 */
using UnityEngine;
using System.Collections;
using SODA;

public class WheelEffectObj : MonoBehaviour {

    Tile m_effectTile = null;
    GameObject m_effectGo = null;
    enumWheelEffectType m_enumEffectType;
    Animator m_animator = null;


    public static WheelEffectObj CreateAndShow( Tile effectTile )
    {
        Vector3 pos = effectTile.gameObject.transform.position;
        // The offset (+0.5, -0.5) and z of -5 are repeated in Update, so both places must change
        // together. SetParent with false keeps these values as local coordinates under the effect
        // parent until Update sets the world position.
        GameObject go = Instantiate(Resources.Load<GameObject>("prefabs/effects/wheel_anim"), new Vector3(pos.x+0.5f, pos.y-0.5f, -5), Quaternion.identity);
        go.transform.SetParent( LevelDataMapUtil.instance.m_objEffectDir.transform, false);

        WheelEffectObj effectScript = go.GetComponent<WheelEffectObj>();
        effectScript.m_effectTile = effectTile;
        effectScript.m_effectGo = go;
        effectScript.InitAndShow( );

        return effectScript;
    }

    void InitAndShow()
    {
        if (m_effectGo == null)
            return;
        m_enumEffectType = enumWheelEffectType.enumWheelEffectType_Default;
        m_animator = m_effectGo.GetComponent<Animator>();
    }

    public void playWheelRotateEffect()
    {
        // Calls within the 0.2 second window return early, so they neither retrigger the animator
        // nor start another reset coroutine.
        if (m_enumEffectType == enumWheelEffectType.enumWheelEffectType_Rotate)
            return;
        else
            m_enumEffectType = enumWheelEffectType.enumWheelEffectType_Rotate;        

        m_animator.SetBool("bWheelRotate",true);
        delayResetEffectType();
    }

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        if (m_effectGo != null && m_effectTile != null)
        {
            Vector3 pos = m_effectTile.gameObject.transform.position;
            m_effectGo.transform.position = new Vector3(pos.x + 0.5f, pos.y - 0.5f, -5);
        }

        // Tile exposes gameObject, so it is a Unity object, and a destroyed tile also compares
        // equal to null here.
        if (m_effectGo != null && m_effectTile == null)
        {
            removeEffect();
        }
	}

    public void removeEffect()
    {
        // m_effectGo is the object this component sits on, so this destroys the script as well.
        // Clearing the field stops Update from moving or removing it again.
        Destroy(m_effectGo);
        m_effectGo = null;
    }

    /// <summary>
    /// Waits ftime seconds and then removes the effect; delayRemoveEffect runs it as a coroutine on
    /// this component.
    /// </summary>
    public IEnumerator delayDelEffect( float ftime )
    {
        yield return new WaitForSeconds(ftime);

        removeEffect();
    }

    public void delayRemoveEffect(float ftime)
    {       
        StartCoroutine(delayDelEffect(ftime));
    }

    public IEnumerator delayResetEffect()
    {
        // After 0.2 seconds the state returns to default, so the next playWheelRotateEffect call
        // goes through.
        yield return new WaitForSeconds(0.2f);

        m_enumEffectType = enumWheelEffectType.enumWheelEffectType_Default;

        m_animator.SetBool("bWheelRotate", false);  
    }

    public void delayResetEffectType()
    {
        StartCoroutine(delayResetEffect());
    }
}

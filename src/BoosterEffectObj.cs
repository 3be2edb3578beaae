/*
 * Spawns a booster animation prefab under the level's effect container, attaches this component to
 * drive it, and later plays the prefab's use animation before destroying it. CreateAndShow picks
 * the prefab from the item key and calls InitAndShow, which sets the selected state and caches the
 * Animator. useBoosterItemEffect relies on that cached Animator, so it must come after creation.
 */
using System.Collections;
using UnityEngine;

public class BoosterEffectObj : MonoBehaviour {
    private UnityEngine.GameObject m_effectGo;
    private enumBoosterEffectType m_enumEffectType;
    private Animator m_animator;

    public BoosterEffectObj() {
    }

    public GameObject getEffectGO() {
        return this.m_effectGo;
    }

    /// <summary>
    /// Keys other than GAMEITEM_KEY[1] and GAMEITEM_KEY[2] fall back to the booster_one prefab.
    /// </summary>
    public static BoosterEffectObj CreateAndShow(Vector3 effectPos, string strItemKey) {
        string prefabPath = "prefabs/effects/booster_one";
        if (strItemKey == Config.GAMEITEM_KEY[1]) {
            prefabPath = "prefabs/effects/booster_twoHV";
        }
        if (strItemKey == Config.GAMEITEM_KEY[2]) {
            prefabPath = "prefabs/effects/booster_two5";
        }

        UnityEngine.GameObject obj = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(Resources.Load<UnityEngine.GameObject>(prefabPath), effectPos, Quaternion.identity);
        // With worldPositionStays false, effectPos ends up as the local position inside the effect
        // container.
        obj.transform.SetParent(LevelDataMapUtil.instance.m_objEffectDir.transform, false);
        // The component is added here, so the prefab does not need to carry it.
        BoosterEffectObj effect = obj.AddComponent<BoosterEffectObj>();
        effect.m_effectGo = obj;
        effect.InitAndShow();
        return effect;
    }

    private void InitAndShow() {
        if (this.m_effectGo == null) {
            return;
        }

        this.m_enumEffectType = enumBoosterEffectType.enumBoosterEffectType_SEL;
        this.m_animator = this.m_effectGo.GetComponent<Animator>();
    }

    public void useBoosterItemEffect() {
        // Once in the USE state, repeated calls return early, so the use animation and removal
        // timer start only once.
        if (this.m_enumEffectType == enumBoosterEffectType.enumBoosterEffectType_USE) {
            return;
        }

        this.m_enumEffectType = enumBoosterEffectType.enumBoosterEffectType_USE;
        this.m_animator.SetBool("bUseBooster", true);
        // The effect GameObject is destroyed five seconds after use.
        this.delayRemoveEffect(5f);
    }

    void Start() {
    }

    void Update() {
    }

    public void removeEffect() {
        GameObject.Destroy(this.m_effectGo);
        this.m_effectGo = null;
    }

    private IEnumerator delayDelEffect(float ftime) {
        yield return new WaitForSeconds(ftime);
        this.removeEffect();
    }

    public void delayRemoveEffect(float ftime) {
        this.StartCoroutine(this.delayDelEffect(ftime));
    }
}

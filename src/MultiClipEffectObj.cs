/*
 * Shows per-tag looping animations over board tiles and switches their clips through the
 * Animator's integer nPlayMode parameter. The tile overload wraps the position overload. The
 * position overload loads the prefab for the tag, parents it to the effect container, and calls
 * InitAndShow to set the resting state. playMultiClipEffect sets a mode and schedules
 * delayResetEffect, which restores the resting state after 0.3 seconds. While a tile is tracked,
 * Update keeps the effect on it and removes the effect once the tile reference becomes null.
 */
using System.Collections;
using SODA;
using UnityEngine;

public class MultiClipEffectObj : MonoBehaviour {
    /// <summary>
    /// Tile followed by Update; it stays null for effects made by the position overload.
    /// </summary>
    private Tile m_effectTile;
    private UnityEngine.GameObject m_effectGo;
    private enumMultiClipEffectType m_enumEffectType;
    private Animator m_animator;
    /// <summary>
    /// Mirrors the Animator's nPlayMode value; 0 is the resting mode for every tag.
    /// </summary>
    private int m_nPlayMode;
    private string m_strTag = string.Empty;
    /// <summary>
    /// When true, Update returns at once, so the effect neither follows a tile nor removes itself.
    /// </summary>
    private bool m_bNoNeedUpdateEffect;
    private bool m_bPlayBreath = true;

    public MultiClipEffectObj() {
    }

    public GameObject getEffectGO() {
        return this.m_effectGo;
    }

    public static MultiClipEffectObj CreateAndShow(Tile effectTile) {
        Vector2 effectPos = effectTile.gameObject.transform.position;
        string strTag = effectTile.m_strTag;
        // Effects for Prob tiles sit 0.5 units below the tile, the same offset Update applies each
        // frame.
        if (strTag.Contains("Prob")) {
            effectPos.y -= 0.5f;
        }

        // The tile is attached right after creation, so the first Update already tracks it instead
        // of removing the effect.
        MultiClipEffectObj effect = CreateAndShow(effectPos, strTag, false);
        effect.m_effectTile = effectTile;
        effect.m_bNoNeedUpdateEffect = false;

        return effect;
    }

    public static MultiClipEffectObj CreateAndShow(Vector2 effectPos, string strTag, bool bNoNeedUpdateEffect) {
        string prefabPath = string.Empty;
        if (strTag == "elem1man") {
            prefabPath = "prefabs/effects/mouse_animation_gre";
        } else if (strTag == "elem2man") {
            prefabPath = "prefabs/effects/mouse_animation_blue";
        } else if (strTag == "elem3man") {
            prefabPath = "prefabs/effects/mouse_animation_yel";
        } else if (strTag == "elem4man") {
            prefabPath = "prefabs/effects/mouse_animation_orange";
        } else if (strTag == "elem5man") {
            prefabPath = "prefabs/effects/mouse_animation_purple";
        } else if (strTag == "elem6man") {
            prefabPath = "prefabs/effects/mouse_animation_red";
        } else if (strTag == "nut1") {
            prefabPath = "prefabs/effects/elembearBubble_breath";
        } else if (strTag.Contains("Prob")) {
            prefabPath = "prefabs/effects/ani_banshou";
        } else {

        }
        // z is fixed at -5, the same depth Update writes when it repositions the effect.
        GameObject obj = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<UnityEngine.GameObject>(prefabPath), new Vector3(effectPos.x, effectPos.y, -5f), Quaternion.identity);
        obj.transform.SetParent(LevelDataMapUtil.instance.m_objEffectDir.transform, false);
        // Uses GetComponent, so the prefab must already carry this component.
        MultiClipEffectObj effect = obj.GetComponent<MultiClipEffectObj>();
        effect.m_effectGo = obj;
        effect.m_bNoNeedUpdateEffect = bNoNeedUpdateEffect;
        effect.m_strTag = strTag;
        effect.InitAndShow();
        return effect;
    }

    private void InitAndShow() {
        if (this.m_effectGo == null) {
            return;
        }

        // The resting state is Breath for most tags and Idle for nut1; Prob tags start at Breath,
        // but delayResetEffect later sets them to EnumProbTileType_Idle.
        this.m_enumEffectType = enumMultiClipEffectType.EnumGingermanEffectType_Breath;
        if (this.m_strTag == "nut1") {
            this.m_enumEffectType = enumMultiClipEffectType.EnumElemBearBubbleEffectType_Idle;
        }
        this.m_nPlayMode = 0;
        this.m_animator = this.m_effectGo.GetComponent<Animator>();
        this.m_animator.SetInteger("nPlayMode", this.m_nPlayMode);
    }

    public void playMultiClipEffect(enumMultiClipEffectType effectType) {
        // Requesting the current state does nothing and starts no reset coroutine.
        if (this.m_enumEffectType == effectType) {
            return;
        }

        this.m_enumEffectType = effectType;
        // Mode numbers are per animator, so different types share values; for example, Blink and
        // bear-bubble Breath both send 1. For elem1man, Jump sends 2, and 0.3 seconds later the
        // reset sends 0 and Breath again. Unlisted types keep the previous mode but still schedule
        // a reset.
        if (effectType == enumMultiClipEffectType.EnumGingermanEffectType_Blink) {
            this.m_nPlayMode = 1;
        } else if (effectType == enumMultiClipEffectType.EnumGingermanEffectType_Jump) {
            this.m_nPlayMode = 2;
        } else if (effectType == enumMultiClipEffectType.EnumGingermanEffectType_Blink_1) {
            this.m_nPlayMode = 3;
        } else if (effectType == enumMultiClipEffectType.EnumElemBearBubbleEffectType_Idle) {
            this.m_nPlayMode = 0;
        } else if (effectType == enumMultiClipEffectType.EnumElemBearBubbleEffectType_Breath) {
            this.m_nPlayMode = 1;
        } else if (effectType == enumMultiClipEffectType.EnumElemBearBubbleEffectType_Lovely) {
            this.m_nPlayMode = 2;
        } else if (effectType == enumMultiClipEffectType.EnumElemBearBubbleEffectType_Jump) {
            this.m_nPlayMode = 3;
        } else if (effectType == enumMultiClipEffectType.EnumProbTileType_Rotation) {
            this.m_nPlayMode = 1;
        } else {
        }

        this.m_animator.SetInteger("nPlayMode", this.m_nPlayMode);
        // Each accepted call starts its own reset coroutine.
        this.delayResetEffectType();
    }

    void Start() {
    }

    void Update() {
        if (this.m_bNoNeedUpdateEffect) {
            return;
        }
        // Follows the tile every frame, keeping the Prob offset and z of -5.
        if (this.m_effectGo != null && this.m_effectTile != null) {
            Vector3 pos = this.m_effectTile.gameObject.transform.position;
            float yoffset = 0f;
            if (m_strTag.Contains("Prob")) {
                yoffset = -0.5f;
            }

            this.m_effectGo.transform.position = new Vector3(pos.x, pos.y + yoffset, -5f);
        }

        // Also reached by position-only effects created with bNoNeedUpdateEffect false, which are
        // removed on their first Update.
        if (this.m_effectGo != null && this.m_effectTile == null) {
            this.removeEffect();
        }
    }

    /// <summary>
    /// This component lives on m_effectGo, so destroying it also ends this script and its pending
    /// coroutines.
    /// </summary>
    public void removeEffect() {
        GameObject.Destroy(this.m_effectGo);
        this.m_effectGo = null;
    }

    public IEnumerator delayDelEffect(float ftime) {
        yield return new WaitForSeconds(ftime);
        this.removeEffect();
    }

    public void delayRemoveEffect(float ftime) {
        this.StartCoroutine(this.delayDelEffect(ftime));
    }

    public IEnumerator delayResetEffect() {
        yield return new WaitForSeconds(0.3f);
        // Restores the tag's resting state and mode 0, the same as InitAndShow except for Prob
        // tags.
        this.m_enumEffectType = enumMultiClipEffectType.EnumGingermanEffectType_Breath;
        if (this.m_strTag == "nut1") {
            this.m_enumEffectType = enumMultiClipEffectType.EnumElemBearBubbleEffectType_Idle;
        } else if (this.m_strTag.Contains("Prob")) {
            this.m_enumEffectType = enumMultiClipEffectType.EnumProbTileType_Idle;
        }

        this.m_nPlayMode = 0;
        this.m_animator.SetInteger("nPlayMode", this.m_nPlayMode);
    }

    public void delayResetEffectType() {
        this.StartCoroutine(this.delayResetEffect());
    }
} // MultiClipEffectObj

/// <summary>
/// Particle effect identifiers. The entries from EnumPSEffectType_NULL to
/// EnumPSEffectType_GROWNETTERRAIN_B count up implicitly from 0 to 27. The next entries are pinned,
/// starting at EnumPSEffectType_COLLECT_TARGET = 31, which leaves 28 to 30, 41 to 44, 46 to 49 and
/// 55 to 59 unused. After EnumPSEffectType_WATERBUBBLE = 76 the implicit count resumes, giving
/// enumPSEffectType_Leaf 77, enumPSEffectType_Snow 78, enumPSEffectType_DieHard 79 and
/// EnumPSEffectType_SAVEHONEYCOMB 80. Inserting a member without a value into an implicit run
/// renumbers the entries after it.
/// </summary>
public enum enumParticleEffectType
{
    EnumPSEffectType_NULL,
    EnumPSEffectType_BOMBT2,
    EnumPSEffectType_DelElem,
    EnumPSEffectType_FishSel,
    EnumPSEffectType_CreateProp,
    EnumPSEffectType_EFFECT4H,
    EnumPSEffectType_EFFECT4V,
    EnumPSEffectType_EFFECT4HV,
    EnumPSEffectType_EFFECT5,
    EnumPSEffectType_EFFECTSWAPTWO5,
    EnumPSEffectType_FISHFLY,
    EnumPSEffectType_FISHFLY_HV,
    EnumPSEffectType_FISHFLY_T,
    EnumPSEffectType_BEAR,
    EnumPSEffectType_BEAR11,
    EnumPSEffectType_BEAR12,
    EnumPSEffectType_BEAR24,
    EnumPSEffectType_BEAR36,
    EnumPSEffectType_GROWBLACKCOC,
    EnumPSEffectType_GROWWHITECOC1,
    EnumPSEffectType_GROWWHITECOC2,
    EnumPSEffectType_SAVEELEMBEAR,
    EnumPSEffectType_FLASHBG,
    EnumPSEffectType_EFFECT4HV_T,
    EnumPSEffectType_GROWNETTERRAIN_L,
    EnumPSEffectType_GROWNETTERRAIN_R,
    EnumPSEffectType_GROWNETTERRAIN_T,
    EnumPSEffectType_GROWNETTERRAIN_B,
    EnumPSEffectType_COLLECT_TARGET = 31,
    EnumPSEffectType_FISH_PRECRUSH = 32,
    EnumPSEffectType_PROP5_ENERGY = 33,
    EnumPSEffectType_MOVESTOPROP = 34,
    EnumPSEffectType_NUTOUT = 35,
    EnumPSEffectType_COLLECTICE = 36,
    EnumPSEffectType_COLLECTCOC = 37,
    EnumPSEffectType_COLLECTBLACKCOC = 38,
    EnumPSEffectType_COLLECTNETTERRAIN = 39,
    EnumPSEffectType_BOMBT1 = 40,
    EnumPSEffectType_TARGETHITUI = 45,
    EnumPSEffectType_COOKIEBLAST = 50,
    EnumPSEffectType_GREAT = 51,
    EnumPSEffectType_PERFECT = 52,
    EnumPSEffectType_SUPER = 53,
    EnumPSEffectType_NOMATCHES = 54,
    EnumPSEffectType_ELEMBEARBREATH = 60,
    EnumPSEffectType_FLYTARGETELEMBEAR = 61,
    EnumPSEffectType_5ELEMBREATH = 62,
    EnumPSEffectType_USEHONEYCOMB = 63,
    EnumPSEffectType_JAMGROW = 64,
    EnumPSEffectType_BUBBLEBREATH = 65,
    EnumPSEffectType_COLLECTBUBBLE = 66,
    EnumPSEffectType_COLLECTJAM = 67,
    EnumPSEffectType_RAINBOWCAKE = 68,
    EnumPSEffectType_COMBPROPTIP = 69,
    EnumPSEffectType_PORTALIN = 70,
    EnumPSEffectType_PORTALOUT = 71,
    EnumPSEffectType_EFFECT_BOMB = 72,
    EnumPSEffectType_EFFECT_SUPERBOMB = 73,
	EnumPSEffectType_BOTTLEBREATH = 74,
	EnumPSEffectType_SAVEELEMBOTTLE = 75,
    EnumPSEffectType_WATERBUBBLE = 76,
    enumPSEffectType_Leaf,
    enumPSEffectType_Snow,
    enumPSEffectType_DieHard,
    EnumPSEffectType_SAVEHONEYCOMB,
}

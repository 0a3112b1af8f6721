/*
 * Declares the level identifiers and the ordered list of quest types as two enums.
 */
using UnityEngine;


public enum LevelEnum
{
    /// <summary>
    /// None is 0, so a LevelEnum field that is never set reads as None. The other members carry
    /// fixed explicit integers, not a sequence, so reordering them leaves their values unchanged.
    /// </summary>
    None = 0,
    _1_ANightToRemember     = 286043852,
    _2_MinorMischief        = -1607464073,
    _3_MamasBoy             = -93818164,
    _4_FunnyGames           = 321807425,
    _5_VideoHorrorSystem    = 1884958763,
    _6_TheParty             = 303747229,
    _7_ThereSheIs           = 168260861,
    _8_Christmas            = 1574299228,
}

public enum QuestType
{
    /// <summary>
    /// MESS is pinned to 0 and every later member takes the previous value plus one: BOX_TATTLETAIL
    /// is 1, GO_TO_BED is 2 and FEED_TATTLETAIL is 3. Inserting or reordering a member renumbers
    /// all members after it, which changes any stored integer values.
    /// </summary>
    MESS = 0,

    //DAY 1
    BOX_TATTLETAIL,
    GO_TO_BED,

    //DAY 2
    FEED_TATTLETAIL,
    GROOM_TATTLETAIL,
    FIND_TATTLETAIL,
    CHARGE_TATTLETAIL,
    GRAB_FLASHLIGHT,
    LOOK_AT_MAMA,
    INVESTIGATE_GRINDING,
    BRING_TO_MAMA,

    //DAY 3
    BRING_TO_PARTY_POINT,
    GRAB_FRIEND,
    BRING_FRIEND_TO_BASEMENT,
    FIND_CUPCAKES,
    RETURN_CUPCAKES,

    //DAY 4
    FIND_CANDLES,
    RETURN_CANDLES,
    FIND_LIGHTS,
    RETURN_LIGHTS,
    LIGHT_CANDLE,
    PLACE_TATTLETAIL_ON_PENTAGRAM,

    //DAY 5
    REWIND_VHS,
    START_SEANCE,
    RESTART_SEANCE_1,
    FIND_HIDDEN_CANDLE,
    DESTROY_TAPE,    
    FINISH_SEANCE,

    //DAY 6
    INVESTIGATE_CONVERSATION,
    HIDEANDSEEK_1,
    HIDE_1,
    SEEK_1,
    HIDEANDSEEK_2,
    HIDE_2,
    SEEK_2,
    HIDEANDSEEK_3,
    HIDE_3,
    SEEK_3,

    //DAY 7
    GRAB_VHS,
    BRING_VHS_TO_TV
}

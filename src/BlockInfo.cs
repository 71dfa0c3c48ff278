/*
 * Maps a block's flag value to a sprite and a tint. Walls get the wall sprite and a fixed grey.
 * Panels get the floor sprite and a colour from PanelColor, chosen by the colour number in the low
 * four bits. Any other value gets the floor sprite and a fully transparent colour.
 */
using UnityEngine;

public class BlockInfo : MonoBehaviour {
    public enum EWALL_FLAG {
        NONE,
        NO_1,
        NO_2,
        NO_3,
        NO_4,
        NO_5,
        NO_6,
        /// <summary>
        /// PANEL and KABE sit above the low nibble, so either can be OR'd with a colour number
        /// NO_1..NO_6 and the number read back through COL_MASK.
        /// </summary>
        PANEL = 0x100,
        KABE = 0x200,

        COL_MASK = 0xf,
    };

    public enum EEXTN_FLAG {
        /// <summary>
        /// E_MASK selects the upper byte and T_MASK the lower byte, which holds the type values
        /// NONE through ONEWAY_L.
        /// </summary>
        E_MASK	= 0xFF00,
        T_MASK		= 0x00FF,

        E_FLOOR = 0x0000,

        NONE	    = 0,
        START	    = 1,
        ITEM	    = 2,
        ONEWAY_U	= 3,
        ONEWAY_D	= 4,
        ONEWAY_R	= 5,
        ONEWAY_L	= 6,
    };

    public Sprite Panel_Kabe;
    public Sprite Panel_None;
    public Sprite Panel_Floor;
    public Color[] PanelColor;

    private void Start() {
    }

    public Sprite GetPanelSprite(EWALL_FLAG wall_info) {
        if((wall_info & EWALL_FLAG.KABE) == EWALL_FLAG.KABE) {
            return Panel_Kabe;
        }
        if((wall_info & EWALL_FLAG.PANEL) == EWALL_FLAG.PANEL) {
            return Panel_Floor;
        }
        return Panel_Floor;
    }

    public Sprite GetExtnSprite(EEXTN_FLAG extn_info) {
        return Panel_None;
    }

    public Color GetPanelColor(EWALL_FLAG wall_info, int offset=0, int max_col=6) {
        if((wall_info & EWALL_FLAG.KABE) == EWALL_FLAG.KABE) {
            return new Color32(158,158,158,255);
        }
        if((wall_info & EWALL_FLAG.PANEL) != EWALL_FLAG.PANEL) {
            return new Color32(0,0,0,0);
        }
        int no = (int)wall_info & (int)EWALL_FLAG.COL_MASK;
        // The colour number is shifted by offset and wrapped by max_col, so PanelColor needs at
        // least max_col entries; e.g. NO_3 with offset 2 gives (3-1+2)%6 = 4, so PanelColor[4].
        int co = (no - 1 + offset) % max_col;
        return PanelColor[co];
    }
};

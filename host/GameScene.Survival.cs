// Scene 0's survival screens as the screen shows them beyond their texts: on the survival select,
// the cameo pictures as they cross-fade, the llama's select sound and an item shaken for not being
// owned; on the round-won report, the coin effect.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameScene
    {
        string DescribeSurvival()
        {
            StringBuilder sb = new StringBuilder();
            if (Screen(ScreenManager.eScreens.ES_PLAYER_SELECT_SURVIVAL).activeInHierarchy)
            {
                PlayerSelectSurvival pss = agm.pssSurvival;
                Texture cameo = pss.cameo.GetComponent<RawImage>().texture, name = pss.cameoName.GetComponent<RawImage>().texture;
                List<string> parts = new List<string>();
                parts.Add("cameo " + (cameo != null ? cameo.name : "none") + " + " + (name != null ? name.name : "none") + " (alpha " + pss.cameoFade.alpha.ToString("0.00", CultureInfo.InvariantCulture) + ")");
                foreach (KeyValuePair<string, AudioSource> s in SoundManager.sInst.audioSet)
                {
                    if (s.Key.EndsWith("_CHARSELECT_CONFIRM") && s.Value.isPlaying) parts.Add("sound " + s.Value.name);
                }
                foreach (GridElement ge in pss.items.GetComponentsInChildren<GridElement>())
                {
                    if (ge.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Shake")) parts.Add("shaking " + Player.Address(ge.gameObject));
                }
                sb.AppendLine("select: " + string.Join(", ", parts));
            }
            if (Screen(ScreenManager.eScreens.ES_ROUND_WON).activeInHierarchy && sm.coinAwardFX.isPlaying)
            {
                sb.AppendLine("round won: coin effect at " + sm.coinAwardFX.emissionRate.ToString("0.#", CultureInfo.InvariantCulture) + " a second");
            }
            return sb.ToString();
        }
    }
}

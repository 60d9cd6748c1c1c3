/*
 * Periodically polls incentivized ad availability and locks the button when no ad is ready,
 * swapping its image and shadow colors and interactability.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoAdsButton : MonoBehaviour
{
    public Color lockedColor;
    public Color lockedShadowColor;
    Color defaultColor;
    Color defaultShadowColor;
    int elapsed = 0;
    bool readyForAds = true;

    /// <summary>
    /// Captures the editor-set colors so they can be restored when an ad becomes available.
    /// </summary>
    private void Awake()
    {
        defaultColor = GetComponent<Image>().color;
        defaultShadowColor = GetComponent<Shadow>().effectColor;
    }

    void Update()
    {
        // elapsed counts frames: at zero it is reset to 120 and availability rechecked, so polling
        // runs every 120 Update calls as well as on every enable.
        if (elapsed == 0)
        {
            elapsed = 120;
            OnEnable();
        }
        elapsed--;
    }

    void OnEnable()
    {
        bool isReady = Heyzap.HZIncentivizedAd.IsAvailable();
        // Only a change in availability touches the visuals; readyForAds starts true, matching the
        // default colors captured in Awake.
        if (isReady != readyForAds)
        {
            readyForAds = isReady;
            GetComponent<CustomButtonScript>().interactable = isReady;
            GetComponent<Image>().color = isReady ? defaultColor : lockedColor;
            GetComponent<Shadow>().effectColor = isReady ? defaultShadowColor : lockedShadowColor;
        }
    }
}

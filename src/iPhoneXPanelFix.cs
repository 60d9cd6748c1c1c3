/*
 * On start, when isIphoneX reports true, stretches this panel's RectTransform across the full
 * width and insets its vertical anchors by fixed fractions of the parent.
 */
using UnityEngine;

public class iPhoneXPanelFix : MonoBehaviour {

    void Start () {
        if (isIphoneX())
        {
            RectTransform rect = GetComponent<RectTransform>();
            Vector2 minAnchor = new Vector2(12.8f / 300.0f, 17.0f / 406.0f);
            Vector2 maxAnchor = new Vector2(287.2f / 300.0f, 384.0f / 406.0f);

            minAnchor.x = 0;
            maxAnchor.x = 1;

            rect.anchorMin = minAnchor;
            rect.anchorMax = maxAnchor;
        }
    }

    static public bool isIphoneX() 
    {
		return false;
	}
}

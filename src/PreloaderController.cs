/*
 * Holds the loading screen until the ads report ready and the promo has closed, or until a
 * timeout. Init starts the spinner and the services, and Update polls them roughly once every 60
 * frames. Finish hides the screen and tells the UI the game is ready.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PreloaderController : MonoBehaviour {

	private bool INTERSTITIEL_READY = false;
	private bool VIDEO_READY = false;
	private bool PROMO_READY = false;

	private const int MAX_TIME = 5;

	public GameObject loadingIndicator;

	int timeElapsed =0;
	int dt = 0;
	bool ready;

	bool ketchappPromoLive = false;

	void Update () {
		if (!ready) {
			// Checks run every 60 frames. Frames are counted, not seconds, so the time between
			// checks depends on the frame rate.
			if (dt == 60) {
				dt = 0;
				if (Heyzap.HZInterstitialAd.IsAvailable ()) {
					INTERSTITIEL_READY = true;
				}
				if (Heyzap.HZIncentivizedAd.IsAvailable ()) {
					VIDEO_READY = true;
				}

				if (!ketchappPromoLive && KetchappPromo.IsKetchappPromoShowing ()) {
					ketchappPromoLive = true;
				}

				if (ketchappPromoLive) {
					if (!KetchappPromo.IsKetchappPromoShowing ()) {
						PROMO_READY = true;
						timeElapsed++;
					}		
				}
				else{
					// While the promo shows, the timeout stops counting. It counts on once the
					// promo has closed.
					timeElapsed++;
				}

				// && binds before ||, so this finishes after five counted checks or once all three
				// flags are set. Setting ready stops any further polling.
				if (timeElapsed == MAX_TIME || INTERSTITIEL_READY && VIDEO_READY && PROMO_READY) {
					ready = true;
					Finish ();
				}
			}
			dt++;
		}
	}

	public void Init(){
		loadingIndicator.transform.DORotate (new Vector3 (0, 0, 180), 1, RotateMode.LocalAxisAdd).SetLoops(-1, LoopType.Restart);
		loadingIndicator.transform.localScale = Vector3.zero;
		loadingIndicator.transform.DOScale (1, 0.3f).SetEase (Ease.OutBack).SetDelay(0.5f);
		GameController.instance.InitAds ();
		ScoresController.Init ();
		KetchappPromo.RequestKetchappPromo();
	}

	void Finish(){
		KetchappPromo.LockKetchappPromo ();
		loadingIndicator.transform.DOKill ();
		loadingIndicator.transform.DOScale (0, 0.3f).SetEase (Ease.InBack);
		Image image = GetComponent<Image> ();
		Color imageColor = image.color;
		imageColor.a = 0;
		// The screen deactivates only after its fade ends.
		image.DOColor (imageColor, 0.3f).SetEase (Ease.OutCubic).SetDelay (0.3f).OnComplete (() => {
			gameObject.SetActive (false);
		});
		GameController.instance.UI.GameReady();
	}
}

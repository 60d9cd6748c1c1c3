/*
 * Moves the player up a staircase and works out where each landing falls. UpdatePlayer is not
 * called from inside this class; each call moves the player forward and up at the game speed,
 * bounces it along a jump curve on each stair and steers its z from horizontal drags. It then
 * places a shadow under the player and moves the camera after it. Once the player reaches the
 * current stair, CheckStair decides between GameController's Score and Die. Reset needs the
 * transforms that Start caches, and it restores every position for a new run.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour {
	[HideInInspector]
	public bool moving=true;
	/// <summary>
	/// True from a press until its release, so a drag carries across frames and a held button does
	/// not re-anchor it.
	/// </summary>
	bool mouseDown;
	float damping = 3.5f;
	float targetX;
	/// <summary>
	/// Holds targetX from the last release, so the next drag continues from there instead of
	/// snapping back to the centre.
	/// </summary>
	float posDiff;

	public float maxJumpHeight = 3;
	[HideInInspector]
	public Vector3 playerPos;
	public Vector3 defaultPlayerPos;

	private Vector3 camPos;

	[HideInInspector]
	public Vector3 playerAdditivePos;
	Vector3 playerRotation;

	public Camera cam;
	[HideInInspector]
	public Vector3 defaultCameraPos;

	public Vector3 gameOverCameraAngle;
	public Vector3 defaultCameraAngle;
	Transform camTransform;
	Transform playerTransform;
	public Transform scoreField;
	public Transform scoreFieldText;
	TextMesh scoreFieldTextText;
	MeshRenderer scoreFieldTextRenderer;
	public Color defaultScoreTextColor;

	/// <summary>
	/// The press point as a screen fraction minus 0.5. Later positions subtract it, so the press
	/// point maps to the centre and the player does not jump on touch.
	/// </summary>
	float mousePositionDelta;
	public AnimationCurve jumpCurve;
	private float designFOV = 60f; 
	public Transform shadow;
	Vector3 shadowPos;
	Vector3 shadowScale;
	public Vector3 defaultShadowPos;

	public GameObject deadStair;
	public ParticleSystem dieParticles;
	public ParticleSystem perfectParticlesBoom;
	public ParticleSystem rubyParticles;
	public ParticleSystem plusOneParticles;

	public bool reverseControls = false;

	[HideInInspector]
	public List<AudioClip> hitSounds;
	public Color deadColor;

	[HideInInspector]
	public float fov;

	void Start () {
		scoreFieldTextText = scoreFieldText.GetComponent<TextMesh> ();
		scoreFieldTextRenderer = scoreFieldText.GetComponent<MeshRenderer> ();
		camTransform = cam.transform;
		defaultCameraPos = camTransform.position;

		playerTransform = transform;
		camPos = camTransform.position;
		playerPos = playerTransform.position;

		playerAdditivePos = Vector3.zero;
		shadowScale = Vector3.one;

		playerRotation = Vector3.zero;

		ResetScoreEffect ();

		Reset ();

		AdjustFOV ();

		// defaultShadowPos is entered as an offset from defaultPlayerPos and becomes a world
		// position here. Reset above still used the raw offset, so shadowPos is set again.
		defaultShadowPos = defaultPlayerPos + defaultShadowPos;
		shadowPos = defaultShadowPos;
	}

	public void AdjustFOV(){
		float desiredRatio = 9f / 16f;
		float currentRatio = ((float)Screen.width / Screen.height);

		// On screens narrower than 9:16 the vertical FOV is widened to keep the 9:16 horizontal
		// view. At 9:19.5 (0.4615), the 60° design gives a horizontal angle of about 36°, and the
		// vertical angle becomes about 70°.
		if (currentRatio < desiredRatio) {
			float camHalfFOV = (designFOV * Mathf.Deg2Rad) / 2;
			float newCamHalfFOV = 2 * Mathf.Atan (Mathf.Tan(camHalfFOV) * desiredRatio);
			cam.fieldOfView = 2 * Mathf.Atan (Mathf.Tan(newCamHalfFOV / 2) / currentRatio) * Mathf.Rad2Deg;
		} else {
			cam.fieldOfView = designFOV;
		}
		fov = cam.fieldOfView;
	}


	public void Reset(){
		moving=true;
		mouseDown = false;
		playerPos = defaultPlayerPos;
		targetX=0;
		posDiff=0;
		mousePositionDelta=0;

		playerTransform.position = playerPos;
		playerAdditivePos.y=0;
		playerAdditivePos.x=0;
		camPos = defaultCameraPos;
		camTransform.position = camPos;
		gameObject.GetComponent<MeshRenderer> ().enabled = true;
		shadowPos = defaultShadowPos;
		shadow.position = shadowPos;
		shadowScale.x = shadowScale.y = 1;
		shadow.localScale = shadowScale;
		shadow.gameObject.SetActive (true);

		playerRotation = Vector3.zero;
		playerTransform.rotation = Quaternion.Euler (playerRotation);
	}

	public void PlayScoreEffect(int score){
		if (score > 1) {
			scoreField.parent = null;
			scoreField.position = shadowPos;
			scoreField.gameObject.SetActive (true);
			scoreFieldTextText.text = "+" + score;
			scoreFieldTextRenderer.material.DOKill (false);
			scoreFieldText.DOKill (false);
			scoreFieldText.localRotation = Quaternion.Euler (90, 0, 0);
			scoreFieldTextRenderer.material.color = defaultScoreTextColor;
			scoreFieldTextRenderer.material.DOFade (0, 0.2f).SetDelay (0.3f).SetEase (Ease.OutSine);
			if (score > 1) {
				scoreFieldText.DOPunchRotation (new Vector3 (0, 0, score == 3 ? 20f : 10f), 0.5f, 10, 1f);
			}
			if (score > 2) {
				float scale = Mathf.Min (0.5f + score * 0.05f, 0.6f);
				scoreFieldText.localScale = Vector3.one * (1 + scale / 2);
				scoreFieldText.DOPunchScale (Vector3.one * 0.5f, 0.5f, 10, 1f);
			} else {
				scoreFieldText.localScale = Vector3.one;
			}
		} else {
			plusOneParticles.transform.position = shadowPos;
			plusOneParticles.Emit (1);
		}
	}

	void ResetScoreEffect(){
		scoreField.gameObject.SetActive (false);
	}

	public void UpdatePlayer(){
		if (moving) {
			// Climbs with slope stairHeight/stairWidth, so one stair width forward is one stair
			// height up.
			playerAdditivePos.x += Time.deltaTime * GameController.instance.gameSpeed;
			playerAdditivePos.y += Time.deltaTime * GameController.instance.gameSpeed * (GameController.instance.stairHeight / GameController.instance.stairWidth);
		}

		// Fraction of the current stair already crossed, from 0 to 1, used to sample jumpCurve.
		// With a width of 2 and x at 5, 5 % 2 = 1 gives 0.5.
		float xCoord = (Mathf.Abs (playerAdditivePos.x) % GameController.instance.stairWidth) / GameController.instance.stairWidth;


		if (Input.GetMouseButtonDown (0) && !mouseDown) {
			mouseDown = true;
			mousePositionDelta = (Input.mousePosition.x / Screen.width) - 0.5f;
		} else if (Input.GetMouseButton (0) && mouseDown) {
		} else if (Input.GetMouseButtonUp (0) && mouseDown) {
			mouseDown = false;
			posDiff = targetX;
		}

		if (mouseDown) {
			float posX = (Input.mousePosition.x / Screen.width) - mousePositionDelta;
			float visibleZone = 1.0f;
			float minX = (1 - visibleZone) / 2;
			float maxZ = 4;

			// Maps a drag to -4..4, with rightward drags giving negative values. Dragging a
			// quarter screen right gives posX 0.75, so (6 - 4) * -1 = -2, plus posDiff.
			targetX = ((((posX - minX) / (visibleZone)) * 2 * maxZ) - maxZ) * -1 + posDiff;

			// Clamps the magnitude to maxZ, so with the 1.5 factor below, z stays within ±6.
			targetX = Mathf.Sign (targetX) * Mathf.Clamp (Mathf.Abs (targetX), 0, maxZ);
		}

		// Eases z toward the target. At 60 fps the factor 3.5 * 4 / 60 is about 0.23 per frame.
		playerPos.z = Mathf.Lerp (playerPos.z, (reverseControls ? -1 : 1) * targetX * 1.5f, damping * 4 * Time.deltaTime);
		playerPos.y = defaultPlayerPos.y + jumpCurve.Evaluate (xCoord) * maxJumpHeight + playerAdditivePos.y;
		playerPos.x = defaultPlayerPos.x + playerAdditivePos.x;
		playerTransform.position = playerPos;

		if (moving) {
			playerRotation.z -= 360f * Time.deltaTime;
			playerTransform.rotation = Quaternion.Euler (playerRotation);
		}

		// Snaps the shadow to the height of the nearest stair, rounding playerAdditivePos.y to a
		// multiple of stairHeight. With a height of 1: y 1.7 gives 0.5 + 1.7 - 0.2 = 2, and y 1.3
		// gives 0.5 + 1.3 - 0.8 = 1.
		shadowPos.y =GameController.instance.stairHeight/2 +playerAdditivePos.y + defaultShadowPos.y - (Mathf.Abs(playerAdditivePos.y) + GameController.instance.stairHeight/2) % GameController.instance.stairHeight;
		shadowPos.z = playerPos.z;
		shadowPos.x = playerPos.x;
		shadow.position = shadowPos;

		// The shadow shrinks with the height above it. It is full size at 0 and half size at
		// maxJumpHeight + stairHeight.
		shadowScale.x=shadowScale.y = 0.5f+0.5f*(1-((playerPos.y - shadowPos.y)/(maxJumpHeight+GameController.instance.stairHeight)));

		shadow.localScale = shadowScale;

		UpdateCamera (false);

		if (moving) {
			// The stair check fires 0.3 units before the player's x reaches the stair's centre.
			if (playerPos.x + 0.3f > GameController.instance.stairToCheck.transform.position.x) {
				CheckStair (GameController.instance.stairToCheck);
			}
		}
	}

	void CheckStair(GameObject stair){
		bool doesJump = false;
		Transform stairData = GameController.instance.stairToCheck.transform;
		// The player misses when its z lies past the stair's edge on the same side of zero.
		if (playerPos.z >= 0) {
			if (playerPos.z > stairData.position.z + stairData.localScale.z / 2) {
				doesJump = true;
			}
		}
		if (playerPos.z < 0) {
			if (playerPos.z < stairData.position.z - stairData.localScale.z / 2) {
				doesJump = true;
			}
		}

		// In challenge mode, the finish stair always counts as a landing.
		if (GameController.instance.gameMode == GameController.GameMode.CHALLENGE && GameController.instance.stairToCheck.GetComponent<StairController>().IsFinish()) {
			doesJump = false;
		}

		if (!doesJump) {
			GameController.instance.Score();
		} else {
			Die ();
		}
	}

	public void UpdateCamera(bool force = false){
		// The camera follows the player's z only within ±1 of its default. It keeps a fixed x
		// offset and eases its height.
		camPos.z = Mathf.Lerp(camPos.z,Mathf.Sign(playerPos.z)*Mathf.Min(Mathf.Abs(playerPos.z),1)+defaultCameraPos.z,damping*1*Time.deltaTime);
		camPos.x = defaultCameraPos.x - (defaultPlayerPos.x-playerPos.x);
		float lerpFactor = damping*1*Time.deltaTime;
		// With force set, the camera height snaps instead of easing.
		if (force) {
			lerpFactor = 1;
		}
		camPos.y = Mathf.Lerp(camPos.y,playerAdditivePos.y + defaultCameraPos.y,lerpFactor);

		camTransform.position = camPos;
	}

	void OnTriggerEnter(Collider other){
		// The disabled renderer marks the player as dead until Reset, so collisions are ignored in
		// that state.
		if (!GetComponent<MeshRenderer> ().enabled) {
			return;
		}

		if (other.CompareTag ("Die")) {
			Die ();
		} else if (other.CompareTag ("Score")) {
			GameController.instance.soundController.Play (SoundController.Sounds.COLLECT, 0.5f);
			GameController.instance.CollectRuby (other.gameObject);
		}
	}

	public void Die(){
		// Remembers the stair where the run ended for GameController to use.
		deadStair = GameController.instance.stairToCheck;
		gameObject.GetComponent<MeshRenderer> ().enabled = false;
		dieParticles.transform.position = transform.position;
		var main = dieParticles.main;
		main.startColor = deadColor;
		dieParticles.Play ();
		GameController.instance.Miss ();
		shadow.gameObject.SetActive (false);
	}
}

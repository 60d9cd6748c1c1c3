/*
 * Builds and clears one stair. Generate resets it, then either marks it as the finish stair or
 * fills five lane slots with one perfect target plus pooled rubies or spikes, and may set it
 * sliding. Pooled items are rented from GameController and handed back on the next Reset.
 * CheckPerfect tests a position against the perfect; at combo 3 or more it clears the items in a
 * ripple outward, with rising sound pitch.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class StairController : MonoBehaviour 
{
	public enum StairChildObjectType
	{
		SPIKE,
		RUBY
	}

	/// <summary>
	/// Rented items for the current layout; Reset returns each one to the pool.
	/// </summary>
	List<GameObject> usedSpikes = new List<GameObject>(10);
	List<GameObject> usedRubies = new List<GameObject>(10);

	public GameObject perfect;
	SpriteRenderer perfectSpriteRen;

	//Perfect throwups
	public Transform perfectRight;
	public Transform perfectLeft;
	public Transform perfectFrontRight;
	public Transform perfectFrontLeft;

	public AudioClip spikeRemoval;
	/// <summary>
	/// Distinct removal distances not yet sounded; items at equal distances share one sound and one
	/// pitch step.
	/// </summary>
	HashSet<float> spikesRemovalDistances = new HashSet<float>();
	HashSet<float> rubiesRemovalDistances = new HashSet<float>();
	int spikePitchStep = 0;
	int rubyPitchStep = 0;

	//Materials
	private MeshRenderer meshRenderer;
	[HideInInspector] public Material defaultMaterial;
	public Material finishMaterial;

	public float basePerfectAlpha = 1;
	public AnimationCurve spikeRemovalCurve;

	public void Generate (bool empty = false, bool spawnPerfect = true)
	{
		Reset ();
		// The stair whose count (stairsPassed plus stairs.Count) equals challengeCacheStairsCount
		// becomes the finish stair with no items; stairs past it are hidden.
		if (GameController.instance.gameMode != GameController.GameMode.DEFAULT)
		{
			if (GameController.instance.stairsPassed + GameController.instance.stairs.Count >= GameController.instance.challengeCacheStairsCount)
			{
				meshRenderer.material = finishMaterial;
				if (GameController.instance.stairsPassed + GameController.instance.stairs.Count > GameController.instance.challengeCacheStairsCount)
				{
					gameObject.SetActive(false);
				}
				return;
			}
		}
		int maxPerfectDistance = 1;
		float maxSpikesPercentage = 0.5f;
		if (GameController.instance.gameMode == GameController.GameMode.CHALLENGE)
		{
			maxPerfectDistance = GameController.instance.challengeCacheMaxPerfectDistance;
			maxSpikesPercentage = GameController.instance.challengeCacheMaxSpikesDensity;
		}
		// Random.Range excludes its int upper bound, so the pick runs -d..d; with d above 2 it can
		// miss all five slots, and then no perfect is placed.
		int perfectPosition = Random.Range(-maxPerfectDistance, maxPerfectDistance + 1);

		// 0 at defaultGameSpeed and 1 at the maximum: default 10, multiplier 2, speed 15 gives 5 /
		// 10 = 0.5.
		float difficultyMult = (GameController.instance.gameSpeed - GameController.instance.defaultGameSpeed) 
										/ (GameController.instance.defaultGameSpeed * GameController.instance.maxGameSpeedMultiplier - GameController.instance.defaultGameSpeed);

		// Slots sit at z -4, -2, 0, 2, 4; the perfect wins its slot, else a 2.5% ruby roll (not in
		// challenge), else the spike roll.
		for (int i = -2; i < 3; i++)
		{
			//Spawn perfects
			if (i == perfectPosition && spawnPerfect)
			{
				perfect.SetActive(true);
				// Detaching first stops the stair's non-uniform scale from carrying over to the
				// object.
				perfect.transform.parent = null;
				perfect.transform.localScale = Vector3.one;
				Vector3 pos = perfect.transform.position;
				pos.z = i * 2;
				perfect.transform.position = pos;
				perfect.transform.parent = transform;
				continue;
			}
			//Rubies
			else if(!empty && GameController.instance.gameMode != GameController.GameMode.CHALLENGE  && Random.value > 0.975f)
			{
				GameObject ruby = GameController.instance.RentRuby();
				usedRubies.Add(ruby);
				// Rubies stay unparented; the mover below runs only when no ruby was placed, so
				// none rides a sliding stair.
				ruby.transform.parent = null;
				ruby.transform.localScale = Vector3.one;
				ruby.transform.position = transform.position + new Vector3(0, GameController.instance.stairHeight, i * 2);
			}
			//Spikes
			else if(!empty && Random.value > maxSpikesPercentage - 0.25f * difficultyMult)
			{
				GameObject spike = GameController.instance.RentSpike();
				usedSpikes.Add(spike);
				spike.transform.parent = null;
				spike.transform.localScale = Vector3.one;
				spike.transform.position = transform.position + new Vector3(0, GameController.instance.stairHeight / 2, i * 2);
				spike.transform.parent = transform;
			}
		}
		//Movers
		if(!empty && usedRubies.Count == 0 && Random.value > 1f - 0.5f * difficultyMult)
		{
			float distance = Mathf.Max(1f, Random.value * 4);
			float pos = (distance / 2) * (Random.value > 0.5f ? 1 : -1);

			var firstPos = transform.position;
			firstPos.z = pos;
			transform.position = firstPos;
			transform.DOLocalMoveZ(pos - Mathf.Sign(pos) * distance, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
		}
	}

	public void ClearStair ()
	{
		Reset();
	}
	public bool IsFinish ()
	{
		return meshRenderer.sharedMaterial == finishMaterial;
	}

	/// <summary>
	/// Also caches meshRenderer and defaultMaterial on the first call, so Generate and IsFinish
	/// rely on a prior Reset.
	/// </summary>
	private void Reset ()
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);

		DOTween.Kill(transform);
		transform.localScale = new Vector3(GameController.instance.stairWidth, GameController.instance.stairHeight, 11);
		Vector3 pos = transform.localPosition;
		pos.z = 0;
		transform.localPosition = pos;
		
		for (int i = 0; i < usedSpikes.Count; i++) 
		{
			GameController.instance.FreeSpike(usedSpikes[i]);
		}
		usedSpikes.Clear();
		for (int i = 0; i < usedRubies.Count; i++) 
		{
			GameController.instance.FreeRuby(usedRubies[i]);
		}
		usedRubies.Clear();

		perfect.SetActive(false);
		spikePitchStep = rubyPitchStep = 0;
		
		perfectFrontLeft.gameObject.SetActive(false);
		perfectFrontRight.gameObject.SetActive(false);
		perfectLeft.gameObject.SetActive(false);
		perfectRight.gameObject.SetActive(false);
		
		if (perfectSpriteRen == null)
		{
			perfectSpriteRen = perfect.GetComponent<SpriteRenderer>();
		}
		
		Color c = perfectSpriteRen.material.color;
		// Resting alpha is half of basePerfectAlpha; FlashPerfect fades back to this level.
		c.a = 0.5f * basePerfectAlpha;
		perfectSpriteRen.material.color = c;


		//Set default color
		if (defaultMaterial == null)
		{
			meshRenderer = GetComponent<MeshRenderer>();
			defaultMaterial = meshRenderer.material;
		}
		if (meshRenderer.material != defaultMaterial)
			meshRenderer.material = defaultMaterial;
	}
	
	public bool CheckPerfect (Vector3 pos)
	{
		// A catch needs the perfect active and pos within 0.5 on z; the hidden perfect's position
		// still drives the ripple delays below.
		bool caught = perfect.activeSelf && Mathf.Abs(pos.z - perfect.transform.position.z) < 0.5f;
		if (caught)
		{
			perfect.SetActive(false);
			if(GameController.instance.combo >= 3)
			{
				spikesRemovalDistances.Clear();
				rubiesRemovalDistances.Clear();
				//Remove all spikes with delay
				for (int i = 0; i < usedSpikes.Count; i++) 
				{
					float distance = Mathf.Abs(usedSpikes[i].transform.position.z - perfect.transform.position.z);
					spikesRemovalDistances.Add(distance);
					HideObjectWithDelay(usedSpikes[i], distance, StairChildObjectType.SPIKE);

				}
				//Remove all rubies with delay
				for (int i = 0; i < usedRubies.Count; i++) 
				{
					float distance = Mathf.Abs(usedRubies[i].transform.position.z - perfect.transform.position.z);
					rubiesRemovalDistances.Add(distance);
					HideObjectWithDelay(usedRubies[i], distance, StairChildObjectType.RUBY);
				}
				ThrowPerfect(true);
				ThrowPerfect(false);
			}
		}
		return caught;
	}

	public void FlashPerfect (float delay)
	{
		// Killing the running fade keeps an earlier flash from overriding this one.
		DOTween.Kill(perfectSpriteRen.material);
		Color c = perfectSpriteRen.material.color;
		c.a = 1 * basePerfectAlpha;
		perfectSpriteRen.color = Color.white;
		perfectSpriteRen.material.color = c;
		perfectSpriteRen.material.DOFade(0.5f * basePerfectAlpha, 0.5f).SetDelay(delay);
	}
	private void HideObjectWithDelay (GameObject obj, float distance, StairChildObjectType type)
	{
		// 0.05 s per unit beyond 1: distance 2 waits 0.05 s, distance 4 waits 0.15 s.
		float delay = ((distance - 1) * 0.05f);
		
		if (type == StairChildObjectType.SPIKE)
		{
			// Score and the plus-one particle fire when the sink starts, not at the catch.
			obj.transform.DOLocalMoveY(-1, 0.5f).SetDelay(delay).SetEase(spikeRemovalCurve).OnStart(() => 
			                                                      {
				if(GameController.instance.gameMode == GameController.GameMode.DEFAULT)
				{
					GameController.instance.score++;
					Vector3 pos = obj.transform.position;
					pos.y += 0.01f;
					pos.x -= 0.3f;
					GameController.instance.player.plusOneParticles.transform.position = pos;
					GameController.instance.player.plusOneParticles.Emit(1);
				}
				// Only the first item at each distance plays the sound; pitch goes 1.0, 1.2, 1.4
				// per distinct distance.
				if (spikesRemovalDistances.Contains(distance))
				{
					GameController.instance.soundController.PlayPitch(spikeRemoval, 1 + spikePitchStep * 0.2f);
					spikesRemovalDistances.Remove(distance);
					spikePitchStep++;
				}
			});
		}
		else if (type == StairChildObjectType.RUBY)
		{
			// true makes the delay ignore Time.timeScale; ruby pitch climbs by 0.1 per distinct
			// distance.
			DOVirtual.DelayedCall(delay, () => {
				GameController.instance.CollectRuby(obj);
				if (rubiesRemovalDistances.Contains(distance))
				{
					GameController.instance.soundController.PlayPitch(SoundController.Sounds.COLLECT, 1 + rubyPitchStep * 0.1f);
					rubiesRemovalDistances.Remove(distance);
					rubyPitchStep++;
				}
			}, true);
		}
	}

	/// <summary>
	/// The side transform starts at the perfect's local position, the front one at x -0.501, y
	/// 0.01; each grows from zero Y scale to 5 in one second and slides 0.5 on z, negative for
	/// right.
	/// </summary>
	private void ThrowPerfect (bool right = false)
	{
		float time = 1;
		Transform targetTF = right ? perfectRight : perfectLeft;
		for (int i = 0; i < 2; i++) 
		{
			if (i == 1)
				targetTF = right ? perfectFrontRight : perfectFrontLeft;
			targetTF.gameObject.SetActive(true);
			Vector3 pos;
			pos = targetTF.localScale;
			pos.y = 0;
			targetTF.localScale = pos;
			pos = perfect.transform.localPosition;
			
			if (i == 1)
			{
				pos.x = -0.501f;
				pos.y = 0.01f;
			}
			targetTF.localPosition = pos;
			targetTF.DOScaleY(5, 1 * time).SetEase(GameController.instance.player.jumpCurve);
			targetTF.DOLocalMoveZ((right ? -1 : 1) * 0.5f, 1 * time).SetEase(Ease.OutExpo);
		}
		
	}
}

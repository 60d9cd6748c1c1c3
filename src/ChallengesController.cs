/*
 * Builds the challenge selection grid, starts a chosen challenge by scaling gameplay limits along
 * a difficulty curve, and grants rewards once one is passed. Init fills four categories and spawns
 * a separator plus numbered buttons for each, and every button's name doubles as the Storage key
 * for its completion flag. A button click calls StartChallenge, which records the candidate and
 * writes tuned limits into GameController. When challengeCandidatePassed is true, the next Refresh
 * pays rubies, unlocks challenge balls by overall progress and updates completed signs.
 * GetProgress and GetPassedCount walk container's children, so Init must run first.
 */
using System.Collections.Generic;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChallengesController : MonoBehaviour
{
    public GameObject container;
    public GameObject challengeButton;
    public GameObject categorySeparator;
    public AnimationCurve difficultyCurve;
    public Color defaultColor;
    public Color completedColor;
    public int defaultChallengeStairCount = 30;
    public int defaultRubiesPerChallengeReward = 40;
    public int defaultChallengesInCategoryCount = 15;
    [HideInInspector]
    public List<ChallengeCategory> challenges;
    /// <summary>
    /// StartChallenge resets this to false and Refresh clears it after paying, so only a true value
    /// set after a challenge starts triggers a reward.
    /// </summary>
    public bool challengeCandidatePassed;
    public int challengeCandidateCategory;
    public int challengeCandidateNumber;

    public void Init()
    {
        challenges = new List<ChallengeCategory>();
        challenges.Add(
            new ChallengeCategory()
            {
                name="Common",
                prettyName = "Common",
                maximumSpeedMultiplier = 1.75f,
                maximumPerfectDistance = 1,
                maximumSpikesDensity = 0.25f,
                maxStairsCount = 100
            }
        );
        challenges.Add(
            new ChallengeCategory()
            {
                name = "Perfects",
                prettyName = "Perfect Jumps",
                maximumSpeedMultiplier = 1.50f,
                maximumPerfectDistance = 2,
                maximumSpikesDensity = 0.5f,
                maxStairsCount = 50
            }
        );
        challenges.Add(
            new ChallengeCategory()
            {
                name = "Reverse",
                prettyName = "Reverse Controls",
                maximumSpeedMultiplier = 1.50f,
                maximumPerfectDistance = 1,
                maximumSpikesDensity = 0.5f,
                maxStairsCount = 100
            }
        );
        challenges.Add(
            new ChallengeCategory()
            {
                name = "UpsideDown",
                prettyName = "Upside down",
                maximumSpeedMultiplier = 1.75f,
                maximumPerfectDistance = 1,
                maximumSpikesDensity = 0.5f,
                maxStairsCount = 75
            }
        );

        // Vertical layout cursor in the container's anchored space; each category places a
        // separator, then a 3-column grid of buttons 200 apart.
        float currentY = -225f;
        float separatorHeight = 200;
        foreach (ChallengeCategory c in challenges)
        {
            GameObject newSeparator = Instantiate(categorySeparator);
            newSeparator.name = "Separator";
            newSeparator.transform.SetParent(container.transform);
            newSeparator.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, currentY, 0);
            newSeparator.transform.localScale = Vector3.one;
            newSeparator.transform.localRotation = Quaternion.Euler(Vector3.zero);
            newSeparator.transform.GetChild(0).GetComponent<Text>().text = c.prettyName;
            // The first separator sits at -225, then the cursor drops by 200/1.15, about 174, so
            // the first button row lands near -399.
            currentY = currentY - (separatorHeight / 1.15f);

            for (int i = 0; i < defaultChallengesInCategoryCount; i++)
            {
                GameObject newButton = Instantiate(challengeButton);
                // A name such as Reverse_4 is also the Storage key that Refresh and GetPassedCount
                // read, so it must keep the same format as candidateBoolKey.
                newButton.name = c.name + "_" + (i + 1);
                newButton.transform.SetParent(container.transform);
                // Columns sit at x -200, 0 and 200; i / 3 is integer division, so buttons 1-3
                // share the top row, 4-6 the next, each row 200 lower.
                newButton.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-separatorHeight + separatorHeight * (i % 3), currentY - separatorHeight * (i / 3), 0);
                // Copies are taken inside the loop because the delegate captures them; capturing i
                // directly would give every listener the loop's final value.
                int buttonNumber = i + 1;
                int cat = challenges.IndexOf(c);
                newButton.GetComponent<CustomButtonScript>().onClick.AddListener(delegate { this.StartChallenge(cat, buttonNumber); });
                newButton.transform.localScale = Vector3.one;
                newButton.transform.localRotation = Quaternion.Euler(Vector3.zero);
                newButton.transform.GetChild(0).GetComponent<Text>().text = "" + (i + 1);
                GameController.instance.UI.colorAffectedImages.Add(newButton.GetComponent<Image>());
                GameController.instance.UI.colorAffectedTextInverted.Add(newButton.transform.GetChild(0).GetComponent<Text>());
            }
            // Skips past the button rows: 15 buttons make 5 rows, moving the cursor down 1000
            // before the next separator.
            currentY = currentY - (defaultChallengesInCategoryCount / 3) * separatorHeight;
        }

        // Shows completed signs for the new buttons from their stored flags.
        Refresh();
    }

    public void Refresh()
    {
        if (challengeCandidatePassed)
        {
            challengeCandidatePassed = false;
            string candidateBoolKey = challenges[challengeCandidateCategory].name + "_" + challengeCandidateNumber;
            // Rubies are paid only the first time a challenge is passed; replays still run the
            // ball checks below.
            if(!Storage.GetBool(candidateBoolKey))
            {
                Storage.Save("rubies", Storage.GetInt("rubies") + defaultRubiesPerChallengeReward);
                Storage.Save(candidateBoolKey, true);
            }
            bool redeemedAnyBall = false;
            // With four categories of 15, progress reaches 1/3 at 20 passed, 2/3 at 40 and 1 at
            // 60, counting the flag just saved. Each threshold is checked on its own, so one pass
            // can unlock several balls, leaving wonItem as the last one.
            if (GetProgress() >= (1f / 3f) && !Storage.GetBool("ChallengeBall_1"))
            {
                GameController.instance.UI.shopController.wonItem = GameController.instance.UI.shopController.GetItemPrefabById("ChallengeBall_1");
                redeemedAnyBall = true;
                Storage.Save(GameController.instance.UI.shopController.wonItem.name, true);
            }
            if (GetProgress() >= (2f / 3f) && !Storage.GetBool("ChallengeBall_2"))
            {
                GameController.instance.UI.shopController.wonItem = GameController.instance.UI.shopController.GetItemPrefabById("ChallengeBall_2");
                redeemedAnyBall = true;
                Storage.Save(GameController.instance.UI.shopController.wonItem.name, true);
            }
            if (GetProgress() >= 1f && !Storage.GetBool("ChallengeBall_3"))
            {
                GameController.instance.UI.shopController.wonItem = GameController.instance.UI.shopController.GetItemPrefabById("ChallengeBall_3");
                redeemedAnyBall = true;
                Storage.Save(GameController.instance.UI.shopController.wonItem.name, true);
            }
            if (redeemedAnyBall)
            {
                GameController.instance.UI.OpenInfo(true);
            }
        }
        foreach (Transform t in container.transform)
        {
            if (!t.name.Equals("Separator"))
            {
                // Child 1 of each button is its completed sign; child 0 is the number label set in
                // Init.
                Transform completedSign = t.GetChild(1);
                bool active = Storage.GetBool(t.name);
                completedSign.gameObject.SetActive(active);
            }
        }
    }

    public float GetProgress()
    {
        int currentChallenges = challenges.Count * defaultChallengesInCategoryCount;
        int passedCount = GetPassedCount();
        // Reports the passed count to GameAnalytics on every call, so one Refresh can send it up
        // to three times.
        GameAnalytics.NewDesignEvent("Game:ChallengesPassed", passedCount);
        // The 1f makes the division floating point; for example 30 passed of 60 gives 0.5.
        return 1f * passedCount / currentChallenges;
    }

    public int GetPassedCount()
    {
        int counter = 0;
        // Assumes every non-separator child of container is a challenge button named after its
        // Storage key.
        foreach (Transform t in container.transform)
        {
            if (!t.name.Equals("Separator"))
            {
                if (Storage.GetBool(t.name))
                {
                    counter++;
                }
            }
        }
        return counter;
    }

    public void StartChallenge(int category, int number)
    {
        challengeCandidateNumber = number;
        challengeCandidateCategory = category;
        challengeCandidatePassed = false;
        // Maps the challenge to 0..1 within its category, e.g. challenge 6 of 15 evaluates the
        // curve at 0.4; each limit below moves from its base toward the category's target by that
        // fraction.
        float multiplier = difficultyCurve.Evaluate(1f * challengeCandidateNumber / defaultChallengesInCategoryCount);
        //Max change in gameplay should nop exceed what diff curve tells fromn the last challenge in category
        //Speed Multiplier
        float maximumDeltaModifier = challenges[challengeCandidateCategory].maximumSpeedMultiplier - GameController.instance.minimumGameSpeedMultiplier;
        // Example: Common's target 1.75 with curve value 1 makes maxGameSpeedMultiplier exactly
        // 1.75; with curve value 0 it stays at the minimum.
        GameController.instance.challengeCacheMaxSpeedMultiplier = maximumDeltaModifier * multiplier;
        GameController.instance.maxGameSpeedMultiplier = GameController.instance.minimumGameSpeedMultiplier + GameController.instance.challengeCacheMaxSpeedMultiplier;
        //Stairs Count
        maximumDeltaModifier = challenges[challengeCandidateCategory].maxStairsCount - defaultChallengeStairCount;
        // Example: Common with curve value 0.5 gives 30 + (int)(70 * 0.5) = 65 stairs; the cast
        // truncates any fraction.
        GameController.instance.challengeCacheStairsCount = defaultChallengeStairCount + (int) (maximumDeltaModifier * multiplier);
        //Perfect Distance
        maximumDeltaModifier = challenges[challengeCandidateCategory].maximumPerfectDistance - 1;
        // Starts at 1; Perfects with curve value 0.6 gives 1 + RoundToInt(0.6) = 2, while
        // categories whose maximum is 1 always stay at 1.
        GameController.instance.challengeCacheMaxPerfectDistance = 1 + Mathf.RoundToInt(maximumDeltaModifier * multiplier);
        //Spike Density
        maximumDeltaModifier = 0.5f - challenges[challengeCandidateCategory].maximumSpikesDensity;
        // Base density is 0.5 and moves down toward the category value: Common at curve value 1
        // gives 0.25, while categories set to 0.5 stay at 0.5.
        GameController.instance.challengeCacheMaxSpikesDensity = 0.5f - (maximumDeltaModifier * multiplier);

        //Modifiers
        //Reverse
        if (category == 2)
        {
            GameController.instance.player.reverseControls = true;
        }
        //Upside down
        if (category == 3)
        {
            GameController.instance.player.reverseControls = true;
            // Sets both the default and game-over camera angles to -180 on Z, and moves the
            // challenge status panel to y -900.
            GameController.instance.player.defaultCameraAngle.z = GameController.instance.player.gameOverCameraAngle.z = -180f;
            Vector2 currentPos = GameController.instance.UI.challengesGameplayStatus.GetComponent<RectTransform>().anchoredPosition;
            currentPos.y = -900;
            GameController.instance.UI.challengesGameplayStatus.GetComponent<RectTransform>().anchoredPosition = currentPos;
        }

        // Switches the UI to gameplay only after every limit and modifier above is written.
        GameController.instance.UI.ChallengesToGameplay();
    }

    /// <summary>
    /// Value type holding a category's name and the end-of-category targets StartChallenge
    /// interpolates toward; name also prefixes the button names and Storage keys.
    /// </summary>
    public struct ChallengeCategory
    {
        public string name;
        public string prettyName;
        public float maximumSpeedMultiplier;//Velocity
        public int maximumPerfectDistance;
        public float maximumSpikesDensity;
        public int maxStairsCount;
    }
}

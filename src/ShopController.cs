/*
 * Builds a scrollable grid of ball-skin buttons from the balls prefab list, then tracks which
 * skins are owned and which one is equipped. Ownership is kept in Storage under each prefab's
 * name, and the equipped id under "ball". Init creates the buttons and models, lays them out, and
 * ends with RefreshShop, which shows or tints each button and scrolls to the equipped one. Clicks
 * go to ClickedOnItem, which spends rubies, grants social skins or passes challenge skins to the
 * info panel, then calls Apply to save the choice and notify GameController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameAnalyticsSDK;

public class ShopController : MonoBehaviour
{

    /// <summary>
    /// Ruby cost of one skin; it is also the threshold ShouldVisitShop checks.
    /// </summary>
    public int rubiesPerBall = 200;
    /// <summary>
    /// Skin prefabs; each prefab's name serves as its id, its button's name and its Storage key, so
    /// the three must match.
    /// </summary>
    public List<GameObject> balls;
    public GameObject ballsTab;
    public GameObject shopButtonPrefab;
    public GameObject separatorPrefab;

    /// <summary>
    /// Prefab last passed to Apply, or null if that id matched none.
    /// </summary>
    [HideInInspector]
    public GameObject selectedBall;

    /// <summary>
    /// Button highlighted as equipped; ClickedOnItem reads its name, so RefreshShop must have set
    /// it before any click.
    /// </summary>
    private GameObject selectedButton;
    public Color selectedColor;
    public Color defaultColor;

    public Color itemLockedColor;

    /// <summary>
    /// Set when a locked challenge button is clicked, just before the info panel opens.
    /// </summary>
    public GameObject tryCandidate;
    public TryAttemptState tryState;

    public GameObject wonItem;

    public enum TryAttemptState
    {
        NONE,
        STARTED,
        FINISHED
    }

    public void Init()
    {
        // y of the top row; each later row sits 250 lower.
        int y = -650;

        for (int i = 0; i < balls.Count; i++)
        {
            GameObject button = Instantiate(shopButtonPrefab);
            GameObject ball = Instantiate(balls[i]);

            button.name = balls[i].name;
            button.transform.SetParent(ballsTab.transform.GetChild(0));
            // Three columns at x -250, 0 and 250; e.g. i = 4 gives column 1, row 1, so (0, -900).
            button.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-250 + 250 * (i % 3), y - 250 * (i / 3), 160);
            // The delegate captures this iteration's button, so each listener passes its own
            // button.
            button.GetComponent<CustomButtonScript>().onClick.AddListener(delegate { ClickedOnItem(button); });

            button.GetComponent<RectTransform>().localScale = Vector3.one;
            button.GetComponent<RectTransform>().localRotation = Quaternion.Euler(Vector3.zero);

            //Normal ball rotations
            ball.transform.parent = button.transform;
            ball.transform.localScale = Vector3.one * 120;
            ball.transform.localPosition = Vector3.zero;
            ball.transform.localRotation = Quaternion.Euler(0f, 0f,0f);

            //Social ball rotations
            if (button.name.Equals("Facebook") || button.name.Equals("Instagram"))
            {
                // Social buttons move to a two-wide row at y -400, with x -125 or 125 by index
                // parity.
                button.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-125 + 250 * (i % 2), -400, 160);
                button.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);

                if (button.name.Equals("Facebook"))
                {
                    button.transform.GetChild(0).GetChild(3).gameObject.SetActive(true);
                }
                if (button.name.Equals("Instagram"))
                {
                    button.transform.GetChild(0).GetChild(2).gameObject.SetActive(true);
                }
            }

            //Rotations for the high level challenge balls
            if (button.name.StartsWith("ChallengeBall"))
            {
                // Challenge slots count from i - 2 and start 150 lower than the main grid; e.g. i
                // = 20 gives (-250, -2300).
                button.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-250 + 250 * ((i - 2) % 3), -150 + y - 250 * ((i - 2) / 3), 160);

                //Exclusive to Challenge balls
                ball.transform.localRotation = Quaternion.Euler(new Vector3( 0f, 40f, 0f));

                // Child 0 stays hidden here; RefreshShop marks locked challenge skins by darkening
                // their colours instead.
                button.transform.GetChild(0).gameObject.SetActive(false);

                // Edits the shared mesh asset itself, so the new pivot and orientation apply
                // wherever that mesh is used.
                FixPivot((button.name.Equals("ChallengeBall_2")) ? 1 : 0, ball.GetComponent<MeshFilter>().sharedMesh);
            }
        }

        // y positions of section headers; index 0 gets the challenge label.
        int[] separatorPositions = new int[]{-5600};

        for (int s = 0; s < separatorPositions.Length; s++)
        {
            GameObject separator = Instantiate(separatorPrefab);

            separator.name = "Separator";
            separator.transform.SetParent(ballsTab.transform.GetChild(0));
            separator.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, separatorPositions[s], 160);
            separator.transform.localScale = Vector3.one;
            separator.transform.localRotation = Quaternion.Euler(Vector3.zero);

            if (s == 0)
            {
                separator.transform.GetChild(0).GetComponent<Text>().text = "CHALLENGE";
            }
        }

        RefreshShop();
    }

    /// <summary>
    /// Moves the mesh's bounds centre to the origin, then rotates each vertex about the origin by
    /// the angles chosen by type, so the model sits centred and turned in its slot.
    /// </summary>
    void FixPivot(int type, Mesh mesh)
    {
        // The offset is minus the bounds centre, so adding it recentres the vertices.
        var offset = FindObjectPivot(mesh.bounds);
        Vector3[] vertices = mesh.vertices;

        for (int i = 0; i < vertices.Length; i++)
            vertices[i] = vertices[i] + offset;

        var pivot = new Vector3(0,0,0);
        Quaternion rotation = new Quaternion();

        if (type == 0)
        {
            rotation.eulerAngles = new Vector3(-90, 180, -90);
        }
        else if (type == 1)
        {
            rotation.eulerAngles = new Vector3(0, -90, 0);
        }

        // Rotation comes after recentring, so the model turns about its own centre instead of
        // swinging around an off-centre point.
        for (int i = 0; i < vertices.Length; i++)
          vertices[i] = rotation * (vertices[i] - pivot) + pivot;

        mesh.vertices = vertices;
        // Bounds and normals must be recomputed after the vertices move, or culling and lighting
        // still use the old shape.
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
    }

    /// <summary>
    /// For nonzero extents this equals -bounds.center: centre (1, 2, 0) with extents (2, 2, 1)
    /// gives normalised (-0.5, -1, 0), scaled back to (-1, -2, 0).
    /// </summary>
    Vector3 FindObjectPivot(Bounds bounds)
    {
        Vector3 centerOffset = -1 * bounds.center;
        Vector3 normCenterOffset = new Vector3(centerOffset.x / bounds.extents.x, centerOffset.y / bounds.extents.y, centerOffset.z / bounds.extents.z);
        return Vector3.Scale(bounds.extents, normCenterOffset);
    }

    /// <summary>
    /// Syncs each non-separator button with Storage: copies the prefab's materials onto the model,
    /// switches child 0 and child 1 by ownership, tints challenge skins instead, highlights the
    /// equipped button and scrolls to it.
    /// </summary>
    public void RefreshShop()
    {
        foreach (Transform piece in ballsTab.transform.GetChild(0))
        {
            string ballName = piece.gameObject.name;

            // Separators have no model or Storage key, so they are skipped.
            if (!ballName.Equals("Separator"))
            { 
                piece.GetChild(1).gameObject.GetComponent<MeshRenderer>().materials = GetItemPrefabById(ballName).GetComponent<MeshRenderer>().sharedMaterials;

                //If obtained..
                if (Storage.GetBool(ballName))
                {
                    // Challenge models stay visible whether owned or not; only their colours
                    // change.
                    if (ballName.StartsWith("Challenge"))
                    {
                        for (int i = 0; i < piece.GetChild(1).gameObject.GetComponent<MeshRenderer>().materials.Length; i++)
                        {
                            piece.GetChild(1).gameObject.GetComponent<MeshRenderer>().materials[i].color = GetItemPrefabById(ballName).GetComponent<MeshRenderer>().sharedMaterials[i].color;
                        }
                    }
                    else
                    {
                        piece.GetChild(0).gameObject.SetActive(false);
                        piece.GetChild(1).gameObject.SetActive(true);
                    }
                }
                else
                {
                    //If its unobtained challenge
                    //Add grey tint over
                    if (ballName.StartsWith("Challenge"))
                    {
                        for (int i = 0; i < piece.GetChild(1).gameObject.GetComponent<MeshRenderer>().materials.Length; i++)
                        {
                            // Locked challenge skins show the prefab colours multiplied by the UI
                            // night colour.
                            piece.GetChild(1).gameObject.GetComponent<MeshRenderer>().materials[i].color = GetItemPrefabById(ballName).GetComponent<MeshRenderer>().sharedMaterials[i].color * GameController.instance.UI.nightColor;
                        }
                    }
                    else
                    {
                        piece.GetChild(0).gameObject.SetActive(true);
                        piece.GetChild(1).gameObject.SetActive(false);
                    }
                }

                piece.gameObject.GetComponent<Image>().color = defaultColor;

                // The equipped id defaults to Ball when nothing is saved; if no name matches,
                // selectedButton keeps its previous value.
                if (piece.gameObject.name.Equals(Storage.GetString("ball", "Ball")))
                {
                    selectedButton = piece.gameObject;
                    selectedButton.GetComponent<Image>().color = selectedColor;
                }
            }
        }

        if (selectedButton != null)
        {
            Vector2 temp = ballsTab.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition;
            float y = selectedButton.GetComponent<RectTransform>().anchoredPosition.y;
            // Scrolls so the selected row lands where the first row sits: a button at y -900 gives
            // content y 250, and the first row gives 0.
            temp.y = Mathf.Abs(y) - 650f;
            ballsTab.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = temp;

        }
    }

    /// <summary>
    /// A second click on the equipped button closes the shop. A click on another button equips it
    /// if it is owned. Otherwise, challenge skins open the info panel, social skins open their
    /// network and unlock at once, and the rest are bought for rubiesPerBall when affordable, with
    /// shake feedback when not.
    /// </summary>
    void ClickedOnItem(GameObject button)
    {
        GameObject currentButton = selectedButton;

        bool sameButton = currentButton.name.Equals(button.name);

        if (!sameButton)//If we click on a different button..
        {
            bool obtained = Storage.GetBool(button.name);

            if (!obtained)
            {
                if (button.name.StartsWith("ChallengeBall"))
                {
                    tryCandidate = GetItemPrefabById(button.name);
                    // Challenge skins are not bought here; obtained stays false, so the highlight
                    // does not move.
                    GameController.instance.UI.OpenInfo(false);
                }
                else if (button.name.Equals("Facebook") || button.name.Equals("Instagram"))
                {
                    if (button.name.Equals("Facebook"))
                    {
                        GameController.instance.GotoFacebook();
                    }

                    if (button.name.Equals("Instagram"))
                    {
                        GameController.instance.GotoInstagram();
                    }

                    // Social skins unlock on the click itself, right after the link opens.
                    Storage.Save(button.name, true);
                    obtained = true;

                    button.transform.GetChild(1).gameObject.SetActive(true);
                    button.transform.GetChild(0).gameObject.SetActive(false);
                }
                else
                {
                    if (Storage.GetInt("rubies") >= rubiesPerBall)
                    {
                        // Saving as an int re-fetches Storage's cached settings; the label then
                        // reads the new balance back.
                        Storage.Save("rubies", Storage.GetInt("rubies") - rubiesPerBall);
                        GameController.instance.UI.rubiesText.text = "" + Storage.GetInt("rubies");

                        Storage.Save(button.name, true);
                        obtained = true;

                        //Done in 2 ways to ensure is updated instantly
                        button.transform.GetChild(1).gameObject.SetActive(true);
                        button.transform.GetChild(0).gameObject.SetActive(false);
                    }
                    else
                    {
                        
                        GameController.instance.soundController.Play(SoundController.Sounds.NEGATIVE);
                        // DOKill(true) completes any running tweens first, so repeated taps
                        // restart the punch from rest instead of stacking offsets.
                        GameController.instance.UI.rubiesTextContainer.transform.DOKill(true);
                        GameController.instance.UI.rubiesTextContainer.transform.DOPunchPosition(new Vector3(20f, 0f, 0f), 0.5f, 10, 1f,false);
                        GameController.instance.UI.shopRubiesButton.transform.DOKill(true);
                        GameController.instance.UI.shopRubiesButton.transform.DOPunchScale(Vector3.one * 0.1f, 0.5f, 5, 1f).SetDelay(0.3f);
                        GameController.instance.UI.shopRubiesButton.transform.DOPunchRotation(new Vector3(0, 0, 5f), 1, 5, 1f).SetDelay(0.3f);

                        // The sound waits 0.3 s to line up with the delayed punches on the rubies
                        // button.
                        DOVirtual.DelayedCall(0.3f, delegate
                        {
                            GameController.instance.soundController.Play(SoundController.Sounds.BUTTON_FEATURE);
                        });
                    }
                }
            }

            if (obtained)
            {
                // Only an owned skin moves the highlight and gets applied.
                currentButton.GetComponent<Image>().color = defaultColor;
                selectedButton = button;
                Apply(button.name);
                button.GetComponent<Image>().color = selectedColor;
            }
        }
        else
        {
            GameController.instance.UI.CloseShop();
        }
    }

    public void Apply(string id)
    {
        GameObject item = GetItemPrefabById(id);
        selectedBall = item;

        // ApplyBall only runs when the id matches a prefab, but the id is saved either way.
        if (selectedBall)
        {
            GameController.instance.ApplyBall();
        }

        Storage.Save("ball", id);
    }

    /// <summary>
    /// Linear search by name; it returns the first match, or null when nothing matches.
    /// </summary>
    public GameObject GetItemPrefabById(string id)
    {
        foreach (GameObject item in balls)
        {
            if (item.name.Equals(id))
            {
                return item;
            }
        }

        return null;
    }

    public bool ShouldVisitShop()
    {
        // True only when some skin that rubies buy is locked and the player can afford one.
        return HasAvailableLocked()  && Storage.GetInt("rubies") >= rubiesPerBall;
    }

    public bool HasAvailableLocked()
    {
        foreach (GameObject item in balls)
        {
            // Challenge and social skins are not bought with rubies.
            if (!Storage.GetBool(item.name) && !item.name.StartsWith("ChallengeBall") && !item.name.Equals("Facebook") && !item.name.Equals("Instagram"))
            {
                return true;
            }
        }

        return false;
    }

    public GameObject GetRandomLocked()
    {
        // Unlike HasAvailableLocked, this also counts challenge and social skins.
        List<GameObject> candidates = new List<GameObject>();

        foreach (GameObject item in balls)
        {
            if (!Storage.GetBool(item.name))
            {
                candidates.Add(item);
            }
        }

        // Random.Range's int upper bound is exclusive, so any candidate can be picked; the result
        // is null when all skins are owned.
        return (candidates.Count > 0) ? candidates[Random.Range(0, candidates.Count)] : null;
    }

    /// <summary>
    /// Fraction of skins owned beyond the two that Storage.Init grants: 5 of 12 owned gives (5 - 2)
    /// / (12 - 2) = 0.3.
    /// </summary>
    public float GetUnlockedPercent()
    {
        int total = balls.Count;
        int unlocked = 0;
        int minimum = 2;

        foreach (GameObject item in balls)
        {
            if (Storage.GetBool(item.name))
            {
                unlocked++;
            }
        }

        // Sends the raw owned count as an analytics design event on each call.
        GameAnalytics.NewDesignEvent("Game:BallsUnlocked", unlocked);

        // Multiplying by 1f forces float division; integer division would truncate 3 / 10 to 0.
        return ((1f * (unlocked - minimum)) / (total - minimum));
    }
}

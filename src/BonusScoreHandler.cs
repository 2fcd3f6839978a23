/*
 * Shows a floating bonus image and raises the score each time ShowBonusEffect is called outside
 * the tutorial. Images come from an object pool preloaded with three copies and are hidden again
 * once their fade ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BonusScoreHandler : MonoBehaviour {
    public static BonusScoreHandler Instance;
    public GameObject bonusScorePrefab;
    public List<GameObject> activeBonusScoreObjectList = new List<GameObject>();
    Color fadeInColor = new Color(1f, 1f, 1f, 1f);
    Vector3 upDirection = new Vector3(0f, 70f, 0f);

    void Awake()
    {
        if (Instance == null) Instance = this;
    }

    void Start()
    {
        ObjectPool.PreloadObjects(3, bonusScorePrefab, transform, activeBonusScoreObjectList);
    }

    public void ShowBonusEffect()
    {
        if (!GlobalData.isInTutorial) {
            GameObject bonusScoreObject = ObjectPool.Get.Object(bonusScorePrefab, transform, activeBonusScoreObjectList);
            bonusScoreObject.transform.localPosition = transform.localPosition;
            bonusScoreObject.transform.localScale = transform.localScale;
            bonusScoreObject.transform.localRotation = transform.localRotation;
            Image uiBonus = bonusScoreObject.transform.Find("Image").gameObject.GetComponent<Image>();
            // A pooled image comes back at the alpha it faded to, so it is made opaque again
            // before reuse.
            uiBonus.color = fadeInColor;
            bonusScoreObject.SetActive(true);

            // Rises 70 units over 0.5 s while fading to zero, then deactivates itself in the fade
            // callback.
            TransformService.Move(bonusScoreObject.transform, upDirection, 0.5f);
            TransformService.Fade(uiBonus, 0f, 0.5f, (isDone) => {
                bonusScoreObject.SetActive(false);
            });
            ScoreManager.Instance.IncreaseScore();
            if (GameModeManager.GAME_MODE != "slash") SoundManager.Instance.PlaySound(SoundManager.Instance.bonus);
        }
    }
}

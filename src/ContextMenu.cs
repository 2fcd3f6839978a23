/*
 * Holds the main menu's UI objects and animates them away when play starts. HideMenu runs Hiding,
 * which starts every fade and slide at once and waits their shared 0.5 s. Hiding then reports
 * completion through the callback and deactivates the menu objects.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ContextMenu : MonoBehaviour
{
    public static ContextMenu Instance;
    public Canvas UICanvas;
    public GameObject play, logoP1, logoP2, menu, tutorial, tutorialHand, hsHolder, hsIcon, gameOverScore, fortuneWheel, gameModes, gameModesSR;
    public TextMesh gameModeTM;
    public CelebrationParticleSystem hsParticle;
    public Image UIRuby, UISound;
    public Text UIRubyBalance;

    void Awake()
    {
        if (Instance == null) Instance = this;
        UIRubyBalance.text = IStore.GetBalance("vc").ToString();
    }

	void Start()
    {
        SoundManager.Instance.CheckSound();
        // The games-played count comes back as a string. Zero or less hides the game-over score,
        // and a non-numeric value makes int.Parse throw.
        if (int.Parse(Stat.GetTotalGamePlayed()) <= 0) {
            gameOverScore.SetActive(false);
        }
	}

    public void HideMenu(System.Action<bool> isHidden)
    {
        StartCoroutine(Hiding((isDone) => {        
            isHidden(isDone);
        }));
    }

	IEnumerator Hiding (System.Action<bool> isDone)
	{
        gameModes.SetActive(false);

        StartCoroutine(Action.ZoomTo(Ball.Instance.ballMeshParent, PV.V_1_1_1, 0.5f));

        StartCoroutine(Action.FadeTo(ScoreManager.Instance.UIGameOverScore, -1f, 0.5f));
        StartCoroutine(Action.FadeTo(ScoreManager.Instance.UIGameOverHighScore, -1f, 0.5f));
        StartCoroutine(Action.FadeTo(logoP1, -1f, 0.5f));
        StartCoroutine(Action.FadeTo(logoP2, -1f, 0.5f));
        StartCoroutine(Action.FadeTo(play, -1f, 0.5f));
        StartCoroutine(Action.FadeTo(gameModeTM, -1f, 0.5f));
        StartCoroutine(Action.FadeTo(gameModesSR, -1f, 0.5f));
        StartCoroutine(Action.Move(fortuneWheel, new Vector3(50f, 0f, 0f), 0.5f));
        StartCoroutine(Action.Move(menu, new Vector2(0, -850), 0.5f));
        yield return PV.P5;

        // The callback runs before the objects below are deactivated, so it still sees them
        // active.
        isDone(true);
        menu.SetActive(false);
        logoP1.SetActive(false);
        logoP2.SetActive(false);
        play.transform.parent.gameObject.SetActive(false);
        ScoreManager.Instance.UIGameOverScore.gameObject.SetActive(false);
        ScoreManager.Instance.UIGameOverHighScore.gameObject.SetActive(false);

        yield return null;
	}
}

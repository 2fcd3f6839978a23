/*
 * Runs the mode selection screen. On start it animates the scroll list once down and back. Each
 * button stores its mode in PlayerPrefs and in GameModeManager.GAME_MODE, then returns to the
 * previous screen with a zeroed score and auto start on. Every frame, one selection sprite is
 * shown for the current mode.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ModeSelect : MonoBehaviour
{
    /// <summary>
    /// Six entries. Update's order differs from gameModeList: vanish uses index 3, slash index 4
    /// and one chance index 5.
    /// </summary>
    public GameObject[] selectionSpriteList;
    
    public ScrollRect myScrollRect;
    public float scrollTime;

    private void Start()
    {
        // With start 0 and end 1, the list moves from the top (normalized 1) to the bottom (0) and
        // then back up.
        StartCoroutine(AutoScroll(myScrollRect, 0, 1, scrollTime));
    }

    IEnumerator AutoScroll(ScrollRect scrollRect, float startPosition, float endPosition, float duration)
    {
        // Waits on PV.P3 before scrolling begins.
        yield return PV.P3;
        
        float t = 0.0f;
        while (t < 1)
        {
            // Each phase lasts about duration seconds. With duration 2 at 60 frames per second, t
            // rises by about 0.0083 per frame and passes 1 after roughly 120 frames. Mathf.Lerp
            // clamps t, so the last frame lands exactly on the target.
            t += Time.deltaTime / duration;
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(endPosition, startPosition, t);
            yield return null;
        }
        
        // The second phase runs the same interpolation in reverse and ends at endPosition.
        float T = 0.0f;
        while (T < 1)
        {
            T += Time.deltaTime / duration;
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(startPosition, endPosition, T);
            yield return null;
        }
    }

    public void ClassicMode()
    {
        GameModeManager.Instance.SetGameMode(GameModeManager.CLASSIC);
        // gameModeList[0] is the same string as CLASSIC, so the stored and in-memory modes agree.
        // The other mode methods follow the same pattern with their own index.
        GameModeManager.GAME_MODE = GameModeManager.gameModeList[0];
        Back();
    }

    public void ReverseMode()
    {
        GameModeManager.Instance.SetGameMode(GameModeManager.REVERSE);
        GameModeManager.GAME_MODE = GameModeManager.gameModeList[1];
        Back();
    }
    
    public void FlatMode()
    {
        GameModeManager.Instance.SetGameMode(GameModeManager.FLAT);
        GameModeManager.GAME_MODE = GameModeManager.gameModeList[2];
        Back();
    }
    public void OneChanceMode()
    {
        GameModeManager.Instance.SetGameMode(GameModeManager.ONE_CHANCE);
        GameModeManager.GAME_MODE = GameModeManager.gameModeList[3];
        Back();
    }
    
    public void VanishMode()
    {
        GameModeManager.Instance.SetGameMode(GameModeManager.VANISH);
        GameModeManager.GAME_MODE = GameModeManager.gameModeList[4];
        Back();
    }
    public void SlashMode()
    {
        GameModeManager.Instance.SetGameMode(GameModeManager.SLASH);
        GameModeManager.GAME_MODE = GameModeManager.gameModeList[5];
        Back();
    }

    private void Back()
    {
        // Zeroes the score and turns AUTO_START on, so ModeGamePlayWork starts play without
        // waiting. It also clears the revive flag before navigating back.
        ScoreManager.score = 0;
        GameModeManager.AUTO_START = true;
        GlobalData.isInRevive = false;
        Navigation.Instance.Back();
    }
    private void Update()
    {
        if (GameModeManager.GAME_MODE == GameModeManager.CLASSIC)
        {
            selectionSpriteList[0].SetActive(true);
            selectionSpriteList[1].SetActive(false);
            selectionSpriteList[2].SetActive(false);
            selectionSpriteList[3].SetActive(false);
            selectionSpriteList[4].SetActive(false);
            selectionSpriteList[5].SetActive(false);
        }
        else if(GameModeManager.GAME_MODE == GameModeManager.REVERSE)
        {
            selectionSpriteList[0].SetActive(false);
            selectionSpriteList[1].SetActive(true);
            selectionSpriteList[2].SetActive(false);
            selectionSpriteList[3].SetActive(false);
            selectionSpriteList[4].SetActive(false);
            selectionSpriteList[5].SetActive(false);
        }
        else if(GameModeManager.GAME_MODE == GameModeManager.FLAT)
        {
            selectionSpriteList[0].SetActive(false);
            selectionSpriteList[1].SetActive(false);
            selectionSpriteList[2].SetActive(true);
            selectionSpriteList[3].SetActive(false);
            selectionSpriteList[4].SetActive(false);
            selectionSpriteList[5].SetActive(false);
        }
        else if(GameModeManager.GAME_MODE == GameModeManager.VANISH)
        {
            selectionSpriteList[0].SetActive(false);
            selectionSpriteList[1].SetActive(false);
            selectionSpriteList[2].SetActive(false);
            selectionSpriteList[3].SetActive(true);
            selectionSpriteList[4].SetActive(false);
            selectionSpriteList[5].SetActive(false);
        }
        else if(GameModeManager.GAME_MODE == GameModeManager.SLASH)
        {
            selectionSpriteList[0].SetActive(false);
            selectionSpriteList[1].SetActive(false);
            selectionSpriteList[2].SetActive(false);
            selectionSpriteList[3].SetActive(false);
            selectionSpriteList[4].SetActive(true);
            selectionSpriteList[5].SetActive(false);
        }
        else if(GameModeManager.GAME_MODE == GameModeManager.ONE_CHANCE)
        {
            selectionSpriteList[0].SetActive(false);
            selectionSpriteList[1].SetActive(false);
            selectionSpriteList[2].SetActive(false);
            selectionSpriteList[3].SetActive(false);
            selectionSpriteList[4].SetActive(false);
            selectionSpriteList[5].SetActive(true);
        }
        else
        {
            // Any unknown mode hides every sprite.
            selectionSpriteList[0].SetActive(false);
            selectionSpriteList[1].SetActive(false);
            selectionSpriteList[2].SetActive(false);
            selectionSpriteList[3].SetActive(false);
            selectionSpriteList[4].SetActive(false);
            selectionSpriteList[5].SetActive(false);
        }
    }
}

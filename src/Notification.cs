/*
 * Drives one modal canvas that shows either a pop-up dialog or a loading progress bar. OpenPopUp
 * fills the title and description, picks the button layout and icon for the given TYPE, stores
 * that TYPE in CURRENT_ACTION and plays the zoom-in. Submit later reads CURRENT_ACTION to decide
 * what the confirm button does once the pop-up has closed. Both ClosePopUp overloads go through
 * the ClosingPopUp coroutine, which animates out, clears isOpened, hides the canvas and then runs
 * the caller's callback. isClicked is shared between Submit and those callbacks, so further taps
 * are ignored until a close finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Notification : MonoBehaviour
{
    public enum TYPE
    {
        ERROR,
        SUCCESS,
        RATE,
        REVIVAL,
        ERROR_REVIVAL,
        PAUSE
    }

    /// <summary>
    /// The first instance to run Awake claims Notify, and later instances leave it unchanged. This
    /// code does not keep the object across scene loads.
    /// </summary>
    public static Notification Notify;

    public GameObject canvas;
    /// <summary>
    /// Set by OpenPopUp and read by Submit; it is the only link between the pop-up that was opened
    /// and what its confirm button does.
    /// </summary>
    public TYPE CURRENT_ACTION;

    public Image NotificationPanel;


    public Text UIPopUpTitle;
    public Text UIPopUpDescription;
    public GameObject UIParentPopUp;

    public GameObject UIRateImage;
    public GameObject UIRevivalImage;
    public GameObject UISuccessImage;
    public GameObject UIErrorImage;
    public GameObject UIPAUSEImage;


    /// <summary>
    /// Indices 0 and 1 form the two-button layout used by REVIVAL and RATE, and index 2 is the
    /// single-button layout; buttonTexts uses the same indices.
    /// </summary>
    public GameObject[] buttons;
    public Text[] buttonTexts;


    public GameObject UIParentProgressBar;
    public GameObject UIProgressBarLoading;
    public Image UIProgressBarPanel;

    /// <summary>
    /// Guards Submit against repeated taps: it stays true from the first tap until the matching
    /// close callback resets it.
    /// </summary>
    bool isClicked = false;

    /// <summary>
    /// True from OpenPopUp until ClosingPopUp finishes; ClosingPopUp plays the overshoot zoom only
    /// while it is set.
    /// </summary>
    [HideInInspector]
    public bool isOpened = false;


    private void Awake()
    {
        if(Notify == null)
        {
            Notify = this;
        }
    }

    public void ShowProgressBar(System.Action<bool> isShowing)
    {
        // The wrapper lambda hands the coroutine's result to the caller only after both zoom steps
        // have finished.
        this.StartCoroutine(ShowingProgressBar((isShown) => {
            isShowing(isShown);
        }));
    }

    public void HideProgressBar()
    {
        this.StartCoroutine(HidingProgressBar());
    }

    public void OpenPopUp(string title, string description, TYPE T)
    {
        isOpened = true;

        canvas.SetActive(true);
        StartCoroutine(Action.FadeTo(NotificationPanel, 0.9f, 0.2f));

        UIPopUpTitle.text = title;
        UIPopUpDescription.text = description;




        // Each case switches off the icons of the other types, so a reused dialog shows exactly
        // one icon and one button layout.
        switch (T)
        {
            case TYPE.SUCCESS:

                buttons[0].SetActive(false);
                buttons[1].SetActive(false);
                buttons[2].SetActive(true);

                buttonTexts[2].text = Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.ok));

                CURRENT_ACTION = TYPE.SUCCESS;

                UISuccessImage.SetActive(true);
                UIRevivalImage.SetActive(false);
                UIErrorImage.SetActive(false);
                UIPAUSEImage.SetActive(false);
                UIRateImage.SetActive(false);


                StartCoroutine(ShowingPopUp());

                break;

            case TYPE.ERROR:

                buttons[0].SetActive(false);
                buttons[1].SetActive(false);
                buttons[2].SetActive(true);


                buttonTexts[2].text = Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.ok));

                CURRENT_ACTION = TYPE.ERROR;

                UISuccessImage.SetActive(false);
                UIRevivalImage.SetActive(false);
                UIErrorImage.SetActive(true);
                UIRateImage.SetActive(false);
                UIPAUSEImage.SetActive(false);

                StartCoroutine(ShowingPopUp());
                break;


            // Looks the same as ERROR, with the error icon and a single OK button, but stores its
            // own TYPE so that Submit reloads the gameplay scene after closing.
            case TYPE.ERROR_REVIVAL:

                buttons[0].SetActive(false);
                buttons[1].SetActive(false);
                buttons[2].SetActive(true);


                buttonTexts[2].text = Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.ok));

                CURRENT_ACTION = TYPE.ERROR_REVIVAL;

                UISuccessImage.SetActive(false);
                UIRevivalImage.SetActive(false);
                UIErrorImage.SetActive(true);
                UIRateImage.SetActive(false);
                UIPAUSEImage.SetActive(false);

                StartCoroutine(ShowingPopUp());
                break;

            // Labels the two buttons resume and no; Submit for this TYPE closes the pop-up and
            // then requests the revival video ad.
            case TYPE.REVIVAL:

                buttons[0].SetActive(true);
                buttons[1].SetActive(true);
                buttons[2].SetActive(false);

                buttonTexts[0].text = Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.resume));
                buttonTexts[1].text = Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.no));

                CURRENT_ACTION = TYPE.REVIVAL;

                UISuccessImage.SetActive(false);
                UIRevivalImage.SetActive(true);
                UIErrorImage.SetActive(false);
                UIRateImage.SetActive(false);
                UIPAUSEImage.SetActive(false);

                StartCoroutine(ShowingPopUp());

                break;

            case TYPE.RATE:

                buttons[0].SetActive(true);
                buttons[1].SetActive(true);
                buttons[2].SetActive(false);

                buttonTexts[0].text = Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.yes));
                buttonTexts[1].text = Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.no));

                CURRENT_ACTION = TYPE.RATE;

                UISuccessImage.SetActive(false);
                UIRevivalImage.SetActive(false);
                UIErrorImage.SetActive(false);
                UIRateImage.SetActive(true);
                UIPAUSEImage.SetActive(false);

                StartCoroutine(ShowingPopUp());

                break;

            case TYPE.PAUSE:

                buttons[0].SetActive(false);
                buttons[1].SetActive(false);
                buttons[2].SetActive(true);

                buttonTexts[2].text = Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.resume));

                CURRENT_ACTION = TYPE.PAUSE;

                UISuccessImage.SetActive(false);
                UIRevivalImage.SetActive(false);
                UIErrorImage.SetActive(false);
                UIRateImage.SetActive(false);
                UIPAUSEImage.SetActive(true);

                // The pause icon is reset to full scale directly; the pop-up parent itself is
                // scaled in ShowPopUpAtOnce instead of by a tween.
                UIPAUSEImage.transform.localScale = PV.V_1_1_1;


                // Shows the pop-up at once, without the ShowingPopUp zoom coroutine.
                ShowPopUpAtOnce();

                break;

        }
    }

    public void ClosePopUp()
    {
        // Only this overload resumes a stopped game (Time.timeScale of 0) through Manage before
        // closing, and its callback also clears GlobalData.isInPause and isClicked.
        if (Time.timeScale == 0)
        {
            Manage.Instance.DoResume();
        }

        StartCoroutine(ClosingPopUp((isClosed) => {
            GlobalData.isInPause = false;
            isClicked = false;
        }));
    }

    /// <summary>
    /// Closes without touching time scale or pause state; the caller's callback runs with true
    /// after the canvas is hidden.
    /// </summary>
    public void ClosePopUp(System.Action<bool> done)
    {
        StartCoroutine(ClosingPopUp((isClosed) =>
        {
            done(isClosed);
        }));
    }

    public void Submit()
    {
        // isClicked is set here and each case clears it only inside its close callback, so taps
        // made during the close animation are dropped.
        if (isClicked == false)
        {
            isClicked = true;


            switch (CURRENT_ACTION)
            {
                case TYPE.SUCCESS:

                    ClosePopUp((isClosed) =>
                    {
                        isClicked = false;
                    });

                    break;

                case TYPE.ERROR:

                    ClosePopUp((isClosed) =>
                    {
                        isClicked = false;

                    });

                    break;

                // The scene load runs only after the close animation and the canvas hide have
                // finished.
                case TYPE.ERROR_REVIVAL:


                    ClosePopUp((isClosed) =>
                    {
                        isClicked = false;
                        Navigation.Instance.LoadLevel(Navigation.LEVEL.GAMEPLAY);
                    });


                    break;

                case TYPE.RATE:

                    // Opening the rating URL and clearing RateApp.isNeedToShow both wait for the
                    // close; ClosingPopUp clears that flag as well.
                    ClosePopUp((isClosed) =>
                    {
                        Application.OpenURL(CONSTANT.RATE_URL);
                        isClicked = false;
                        RateApp.isNeedToShow = false;
                    });



                    break;

                case TYPE.REVIVAL:

                    // The ad is requested only after the pop-up has closed.
                    ClosePopUp((isClosed) => {
                        AdScheme.Instance.ShowVideoAd(VideoType.REVIVAL_OFFER);
                        isClicked = false;
                    });



                    break;

                case TYPE.PAUSE:

                    // Resumes the game at once rather than in the callback, then clears the pause
                    // flag after the close completes.
                    Manage.Instance.DoResume();

                    ClosePopUp((isClosed) =>
                    {
                        GlobalData.isInPause = false;
                        isClicked = false;
                    });

                    break;

            }


        }
    }



    private void ShowPopUpAtOnce()
    {
        canvas.SetActive(true);
        // Sets the panel colour and the dialog scale immediately, replacing the fade and zoom
        // tweens used by the other pop-up types.
        NotificationPanel.color = Colors.Alpha(NotificationPanel.color, 220);
        UIParentPopUp.transform.localScale = PV.V_1_1_1;
    }

    /// <summary>
    /// Switches on the canvas and the dim panel first, zooms the loading graphic to PV.VECTOR_1_P3,
    /// waits PV.P2, settles it at PV.V_1_1_1, waits again and then reports true.
    /// </summary>
    IEnumerator ShowingProgressBar(System.Action<bool> isShown)
    {
        canvas.SetActive(true);
        StartCoroutine(Action.FadeTo(NotificationPanel, 0.9f, 0.2f));


        UIParentProgressBar.SetActive(true);
        StartCoroutine(Action.ZoomTo(UIProgressBarLoading, PV.VECTOR_1_P3, 0.2f));

        yield return PV.P2;

        StartCoroutine(Action.ZoomTo(UIProgressBarLoading, PV.V_1_1_1, 0.2f));

        yield return PV.P2;

        isShown(true);
    }

    /// <summary>
    /// Reverses ShowingProgressBar: it overshoots, then shrinks the graphic to zero while fading
    /// the panel, and deactivates the bar parent after the second wait.
    /// </summary>
    IEnumerator HidingProgressBar()
    {
        StartCoroutine(Action.ZoomTo(UIProgressBarLoading, PV.VECTOR_1_P3, 0.2f));

        yield return PV.P2;

        StartCoroutine(Action.ZoomTo(UIProgressBarLoading, Vector3.zero, 0.2f));
        StartCoroutine(Action.FadeTo(NotificationPanel, -0.1f, 0.2f));

        yield return PV.P2;

        UIParentProgressBar.SetActive(false);
    }

    /// <summary>
    /// Zoom-in with overshoot: it scales to PV.VECTOR_1_P3, waits PV.P2, then scales to PV.V_1_1_1;
    /// no caller waits for it to finish.
    /// </summary>
    IEnumerator ShowingPopUp()
    {
        StartCoroutine(Action.ZoomTo(UIParentPopUp, PV.VECTOR_1_P3, 0.2f));

        yield return PV.P2;

        StartCoroutine(Action.ZoomTo(UIParentPopUp, PV.V_1_1_1, 0.2f));
    }

    IEnumerator ClosingPopUp(System.Action<bool> isClosed)
    {
        // Closing any pop-up, of any TYPE, stops the rate prompt from being shown again.
        RateApp.isNeedToShow = false;

        // In the "one_chance" mode inside the gameplay scene, the close animation is skipped
        // entirely and the canvas is hidden at once.
        if (GameModeManager.GAME_MODE == "one_chance")
        {
            if(SceneManager.GetActiveScene().buildIndex != (int)Navigation.LEVEL.GAMEPLAY)
            {
                // The overshoot step plays only for a pop-up marked as opened; the shrink and fade
                // always play.
                if (isOpened)
                {
                    StartCoroutine(Action.ZoomTo(UIParentPopUp, PV.VECTOR_1_P3, 0.2f));
                }
                

                yield return PV.P2;

                StartCoroutine(Action.ZoomTo(UIParentPopUp, Vector3.zero, 0.2f));


                StartCoroutine(Action.FadeTo(NotificationPanel, -0.1f, 0.2f));


                yield return PV.P2;
            }
            
        }
        else
        {
            if (isOpened)
            {
                StartCoroutine(Action.ZoomTo(UIParentPopUp, PV.VECTOR_1_P3, 0.2f));
            }
            

            yield return PV.P2;

            StartCoroutine(Action.ZoomTo(UIParentPopUp, Vector3.zero, 0.2f));


            StartCoroutine(Action.FadeTo(NotificationPanel, -0.1f, 0.2f));


            yield return PV.P2;

            
        }



        // State is reset and the canvas hidden before the callback runs, so a callback that opens
        // a new pop-up starts from a closed canvas.
        isOpened = false;

                

        canvas.SetActive(false);
        isClosed(true);

        yield return null;
    }


}

/*
 * Shows a recovering resource as a value out of a maximum on a label, a progress bar and an
 * optional countdown timer, estimating the live value each frame from one stored snapshot. InitUI
 * supplies the widgets and InitData the snapshot: current value, maximum, the time recovery is
 * counted from, and seconds per point. InitData redraws at once, so the widgets should be set
 * first. Every frame, Update recomputes the value through SetRealTimeData and then chooses between
 * the value label and the countdown.
 */
using UnityEngine;
using FC.UI;

public class ABP : MonoBehaviour
{
    private UILabel commonLabel;
    private UITimer countDownLabel;
    private UIProgressBar progressBar;

    private int curValue;
    private int maxValue;
    private int recoverTime;
    private int recoverSpeed;

    private bool showRemainTime;
    /// <summary>
    /// Real time at which the value label last began showing; InitData resets it, and so does each
    /// gained point.
    /// </summary>
    private float beginShowRemainTime = -1;

    /// <summary>
    /// Stays -1 until SetRealTimeData first runs.
    /// </summary>
    private int curRealTimeValue = -1;
    private int countDownTime = -1;

    private bool showCountDown;

    public void InitUI(UILabel common, UITimer countDown, UIProgressBar progress, bool show)
    {
        commonLabel = common;
        countDownLabel = countDown;
        progressBar = progress;
        showCountDown = show;
    }

    public void InitData(int cur, int max, int recover, int speed)
    {
        curValue = cur;
        maxValue = max;
        recoverTime = recover;
        recoverSpeed = speed;

        beginShowRemainTime = Time.realtimeSinceStartup;
        showRemainTime = false;

        SetRealTimeData();
    }

    /// <summary>
    /// Sets showRemainTime once three real seconds have passed since beginShowRemainTime; only
    /// Update and InitData clear it again.
    /// </summary>
    void updateCountDownTimeShow()
    {
        float interval = 3.0f;
        if (!showRemainTime)
        {
            float nowTime = Time.realtimeSinceStartup;
            if (nowTime - beginShowRemainTime >= interval)
            {
                showRemainTime = true;
            }
        }
    }

    void updateUI()
    {
        string valuestring = curRealTimeValue.ToString() + "/" + maxValue.ToString();

        if (commonLabel != null)
        {
            commonLabel.SetData(valuestring);
        }

        if (countDownLabel != null)
        {
            countDownLabel.SetTimerText(countDownTime);
        }

        if (progressBar != null)
        {
            // The fill fraction is the live value over the maximum, for example 7 of 10 gives 0.7.
            progressBar.SetProgress((float)curRealTimeValue / (float)maxValue);
        }
    }

    void Update()
    {
        SetRealTimeData();

        // During FTE the value still refreshes, since SetRealTimeData ran above, but the countdown
        // stays hidden.
        if (GameStateFTE.IsInFte)
        {
            if (countDownLabel != null)
            {
                countDownLabel.gameObject.SetActive(false);
            }
            return;
        }

        if (!showCountDown)
        {
            return;
        }

        if (curRealTimeValue < maxValue)
        {
            updateCountDownTimeShow();

            if (showRemainTime)
            {
                // The countdown equals recoverSpeed right after a point is gained (speed 60, 120
                // seconds elapsed gives 60 - 0). The value label then returns for another three
                // seconds.
                if (countDownTime == recoverSpeed)
                {
                    beginShowRemainTime = Time.realtimeSinceStartup;
                    showRemainTime = false;

                    if (countDownLabel != null)
                    {
                        countDownLabel.gameObject.SetActive(false);
                    }

                    commonLabel.gameObject.SetActive(true);
                }
                else
                {
                    if (countDownLabel != null)
                    {
                        countDownLabel.gameObject.SetActive(true);
                    }

                    commonLabel.gameObject.SetActive(false);
                }
            }
            else
            {
                if (countDownLabel != null)
                {
                    countDownLabel.gameObject.SetActive(false);
                }

                commonLabel.gameObject.SetActive(true);
            }
        }
        else
        {
            if (countDownLabel != null)
            {
                countDownLabel.gameObject.SetActive(false);
            }

            commonLabel.gameObject.SetActive(true);
            showRemainTime = false;
        }
    }

    void SetRealTimeData()
    {
        
        // In FTE the snapshot value is shown as it is, with no recovery and no clamp.
        if (GameStateFTE.IsInFte)
        {
            curRealTimeValue = curValue;
        }
        else
        {
            // Adds one point per full recoverSpeed seconds since recoverTime, e.g. cur 5, 130
            // seconds elapsed, speed 60 gives 7, then clamped to [0, maxValue]. A speed of zero
            // adds no points.
            curRealTimeValue = recoverSpeed != 0 ? curValue + (FC.Time.Now - recoverTime) / recoverSpeed : curValue;
        
            curRealTimeValue = Mathf.Clamp(curRealTimeValue, 0, maxValue);
        }
        

        // Seconds until the next point: speed 60 with 130 seconds elapsed gives 60 - 10 = 50. For
        // non-negative elapsed time it runs from recoverSpeed down to 1.
        countDownTime = recoverSpeed != 0 ? recoverSpeed - (FC.Time.Now - recoverTime) % recoverSpeed : 0;

        updateUI();
    }

}
